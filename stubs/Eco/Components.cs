// Stand-in for the Eco game server: the components that world objects require; each keeps what it is given.
using Eco.Gameplay.Items;
using Eco.Gameplay.Objects;

namespace Eco.Gameplay.Components
{
    public class AttachmentComponent { }

    public class FuelSupplyComponent
    {
        public Inventory Inventory { get; private set; }
        public Type[] FuelTypes { get; private set; }
        /// <summary>Above 0 while fuel is held: the stand-in burns no fuel and counts the fuel items.</summary>
        public float Energy => this.Inventory.Stacks.Sum(x => x.Quantity);

        public void Initialize(int slots, Type[] fuelTypes)
        {
            this.Inventory = new Inventory(slots, fuelTypes);
            this.FuelTypes = fuelTypes;
        }
    }

    public class FuelConsumptionComponent
    {
        public float Rate { get; private set; }
        public void Initialize(float rate) => this.Rate = rate;
    }

    public class AirPollutionComponent
    {
        public float Amount { get; private set; }
        public void Initialize(float amount) => this.Amount = amount;
    }

    public class CraftingComponent
    {
        public static Dictionary<Type, List<Recipe>> Recipes { get; } = new();

        public static void AddRecipe(Type tableType, Recipe recipe)
        {
            Recipes.TryAdd(tableType, new List<Recipe>());
            Recipes[tableType].Add(recipe);
        }
    }
}

namespace Eco.Gameplay.Minimap
{
    public class MinimapComponent
    {
        public string Name { get; private set; }
        public void Initialize(string name) => this.Name = name;
    }
}

namespace Eco.Gameplay.Pipes.LiquidComponents
{
    public class PipeComponent
    {
        public List<LiquidTank> LiquidTanks { get; private set; }
        public void Initialize(List<LiquidTank> liquidTanks) => this.LiquidTanks = liquidTanks;
    }

    public class LiquidTank(string name, Type liquidType, int capacity)
    {
        public string Name { get; } = name;
        public Type LiquidType { get; } = liquidType;
    }

    public class LiquidProducer(string name, Type liquidType, int capacity, BlockOccupancy? input, BlockOccupancy output, float rate, float pressure)
        : LiquidTank(name, liquidType, capacity)
    {
        public BlockOccupancy Output { get; } = output;
    }
}

namespace Eco.Gameplay.Pipes.Gases
{
    public class SmogItem : Item { }
}
