/*
 * Drives the mod's fire barrel through the Eco stubs and checks its console output and the state
 * it leaves. xUnit makes a new instance per test, so each test starts with a 4-slot user, a newly
 * placed barrel and a fresh StringWriter as Console.Out. Click gives one item, selects its stack
 * and clicks left or right, with TakeButton for a take. Console and the stubs' static tables are
 * process-wide, hence no parallel runs.
 */
using System.Reflection;
using Eco.Gameplay.Components;
using Eco.Gameplay.Interactions;
using Eco.Gameplay.Items;
using Eco.Gameplay.Players;
using Eco.Mods.TechTree;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class FireBarrelTests
{
    private readonly StringWriter console = new();
    private readonly User user = new(4);
    private readonly FireBarrelObject barrel = Item.Get<FireBarrelItem>().Place();

    public FireBarrelTests() => Console.SetOut(this.console);

    private Inventory Fuel => this.barrel.GetComponent<FuelSupplyComponent>().Inventory;

    private InteractResult Click(bool left, Type give = null, bool take = false)
    {
        // A null give adds zero items, which returns before the type is used.
        this.user.Inventory.TryAddItems(give, give == null ? 0 : 1);
        // With give null this finds the first empty stack, whose null item means an empty hand;
        // otherwise it finds the stack that also holds earlier items of that type.
        this.user.Inventory.Toolbar.SelectedStack = this.user.Inventory.Stacks.Find(x => x.Item?.Type == give);
        var context = new InteractionContext { Player = new Player(this.user), SelectedItem = this.user.Inventory.Toolbar.SelectedStack?.Item };
        context.Parameters = take ? new() { ["TakeButton"] = true } : null;
        return left ? this.barrel.OnActLeft(context) : this.barrel.OnActRight(context);
    }

    private void Tick(int times)
    {
        for (var i = 0; i < times; i++)
        {
            this.barrel.Tick();
        }
    }

    [Fact]
    public void HostLoadsTheModThenCraftsAndPlacesABarrel()
    {
        // Crafting fails at Metalworking 0, succeeds at level 1, and then the barrel is placed.
        Console.SetIn(new StringReader("give IronIngot 25\ncraft Fire Barrel\nskill Metalworking 1\ncraft Fire Barrel\nplace"));
        // Runs the example's top-level statements, which end when the reader runs out of lines.
        Assembly.Load("FireBarrelMod.Example").EntryPoint.Invoke(null, [Array.Empty<string>()]);
        Assert.Equal("plugin FireBarrelObject: status \"\"\n25 IronIngot given\ncraft: Fire Barrel needs Metalworking level 1\n" +
            "Metalworking is at level 1\ncrafted Fire Barrel from 25 Iron Ingot in 5 minutes\nplaced Fire Barrel; minimap: Fire Barrel; " +
            "fuel: 4 slots for Arrow, Board, Charcoal, Coal, Log, Lumber; Chimney: Smog out at (0,2,0)\n", this.console.ToString());
        Assert.Equal((20f, 0.1f), (this.barrel.GetComponent<FuelConsumptionComponent>().Rate, this.barrel.GetComponent<AirPollutionComponent>().Amount));
    }

    [Fact]
    public void MetalworkingEfficiencyAndSpeedCutIngotsAndTime()
    {
        var recipe = new FireBarrelRecipe();
        this.user.Skills[typeof(MetalworkingEfficiencySkill)] = 1;
        this.user.Skills[typeof(MetalworkingSpeedSkill)] = 2;
        // At level 0 the host shows 25 ingots and 5 minutes; Skill.MultiplicativeStrategy's
        // factors of 0.8 at level 1 and 0.7 at level 2 give 25 × 0.8 = 20 and 5 × 0.7 = 3.5.
        Assert.Equal((20f, 3.5f), (recipe.Ingredients[0].Quantity.GetCurrentValue(this.user), recipe.CraftMinutes.GetCurrentValue(this.user)));
    }

    [Fact]
    public void TrashGoesInByStackOrSingleItemUntilFull()
    {
        Assert.Equal(InteractResult.NoOp, this.Click(true));
        this.user.Inventory.TryAddItems(typeof(BoardItem), 8);
        // The one board given joins the 8, so all 9 go in as one stack.
        this.Click(true, typeof(BoardItem));
        this.Click(true, typeof(LogItem));
        // The first log still goes in; the second is refused as full and stays in the inventory.
        this.Click(true, typeof(LogItem));
        Assert.Equal(1, this.user.Inventory.TotalNumberOfItems<LogItem>());
        Assert.Equal("[Usage] You threw 9 Board into the fire barrel.\n[Usage] You threw Log into the fire barrel.\n! The barrel is full.\n", this.console.ToString());
    }

    [Fact]
    public void InfoShowsPercentFullInItsColour()
    {
        this.Click(false);
        this.user.Inventory.TryAddItems(typeof(BoardItem), 2);
        this.Click(true, typeof(BoardItem));
        this.Click(false);
        this.Click(true, typeof(LogItem));
        this.Click(false);
        // The figures fit 1000 g boards and 10000 g logs against 10000 g: 3 boards are 30%, and
        // one log more makes 130%.
        Assert.Matches("Fire Barrel Info == <color=#ffffff><size=50>0% full</size>\n.*\n.*#33cc33><size=50>30% full.*\n.*\n.*#ff0000><size=50>130% full", this.console.ToString());
    }

    [Fact]
    public void FireBurnsTrashOnlyWithFuelUntilEmpty()
    {
        this.Click(true, typeof(ArrowItem));
        this.Tick(1);
        Assert.False(this.barrel.Operating);
        this.Fuel.TryAddItem(typeof(CoalItem));
        // One coal put straight into the fuel supply is enough to light it.
        this.Tick(1);
        Assert.True(this.barrel.Operating && this.barrel.AnimatedStates["FireBarrel"]);
        // After 50 ticks the arrow is gone, the barrel stops and its info reads 0%.
        this.Tick(50);
        Assert.False(this.barrel.Operating || this.barrel.AnimatedStates["FireBarrel"]);
        this.Click(false);
        Assert.EndsWith("<size=50>0% full</size>\n", this.console.ToString());
    }

    [Fact]
    public void TakeNeedsAnEmptyBarrelAndRoomForFuelThenBarrel()
    {
        this.Fuel.TryAddItems(typeof(CoalItem), 2);
        this.Click(true, typeof(ArrowItem));
        this.Click(false, null, true);
        this.Tick(50);
        this.user.Inventory.TryAddItem(typeof(BoardItem));
        this.user.Inventory.TryAddItem(typeof(LogItem));
        this.user.Inventory.TryAddItem(typeof(LumberItem));
        // Board, log, lumber and the given arrow fill all 4 slots, leaving none for the coal.
        this.Click(false, typeof(ArrowItem), true);
        this.user.Inventory.TryRemoveItem(typeof(LumberItem));
        // One free slot is too few for both the coal and the barrel.
        this.Click(false, null, true);
        Assert.False(this.barrel.IsDestroyed);
        this.user.Inventory.TryRemoveItem(typeof(LogItem));
        this.Click(false, null, true);
        Assert.True(this.barrel.IsDestroyed);
        Assert.Equal((2, 1, 0), (this.user.Inventory.TotalNumberOfItems<CoalItem>(), this.user.Inventory.TotalNumberOfItems<FireBarrelItem>(), this.Fuel.TotalNumberOfItems<CoalItem>()));
        Assert.Equal("[Usage] You threw 1 Arrow into the fire barrel.\n! You can not pick up the barrel with trash already in it.\n" +
            "! You do not have enough inventory space to pick up all of the coal.\n! You do not have enough inventory space to pick up the fire barrel.\n", this.console.ToString());
    }
}
