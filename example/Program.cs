// A console host that does the Eco server's part for the mod on top of stubs/Eco: it loads the mod,
// then reads one player's commands from standard input, one a line.
using System.Reflection;
using Eco.Core.Plugins.Interfaces;
using Eco.Gameplay.Components;
using Eco.Gameplay.Interactions;
using Eco.Gameplay.Items;
using Eco.Gameplay.Minimap;
using Eco.Gameplay.Objects;
using Eco.Gameplay.Pipes.LiquidComponents;
using Eco.Gameplay.Players;
using Eco.Gameplay.Skills;
using Eco.Mods.TechTree;

// Plugins and recipes are taken only from the mod's assembly.
var mod = typeof(FireBarrelItem).Assembly;
foreach (var type in mod.GetTypes().Where(x => typeof(IModKitPlugin).IsAssignableFrom(x)))
{
    // Each plugin is made through its parameterless constructor; the mod's barrel prints plugin
    // FireBarrelObject: status "".
    Console.WriteLine($"plugin {type.Name}: status \"{((IModKitPlugin)Activator.CreateInstance(type)).GetStatus()}\"");
}
// The recipe objects are thrown away, so only what their constructors do counts; Craft finds
// recipes only in CraftingComponent.Recipes.
foreach (var type in mod.GetTypes().Where(x => x.IsSubclassOf(typeof(Recipe))))
{
    Activator.CreateInstance(type);
}
// Mod types come first, so Find prefers a mod type over a stub type of the same name.
var types = mod.GetTypes().Concat(typeof(Item).Assembly.GetTypes()).ToList();
var user = new User(10);
var player = new Player(user);
var inventory = user.Inventory;
// Null until place succeeds and again after a pick-up; Barrel() refuses barrel commands meanwhile.
FireBarrelObject barrel = null;

string line;
while ((line = Console.ReadLine()) != null)
{
    // Runs of spaces count as one separator, so a blank line gives no words and is skipped.
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0)
    {
        continue;
    }
    // Any exception, whether a refusal, a missing argument or a number that does not parse, prints
    // as command: message and the loop goes on, as in craft: Fire Barrel needs Metalworking level
    // 1.
    try
    {
        Run(words[0], words.Skip(1).ToArray());
    }
    catch (Exception e)
    {
        Console.WriteLine($"{words[0]}: {e.Message}");
    }
}

void Run(string command, string[] args)
{
    switch (command)
    {
        case "give":
            // give IronIngot 25 adds 25 IronIngotItem to the stack already holding that type, or
            // else to the first empty slot of the 10.
            Console.WriteLine(inventory.TryAddItems(Find(args[0], "Item"), Count(args)) ? $"{Count(args)} {args[0]} given" : "no room in the inventory");
            break;
        case "skill":
            user.Skills[Find(args[0], "Skill")] = int.Parse(args[1]);
            Console.WriteLine($"{args[0]} is at level {args[1]}");
            break;
        case "craft":
            // The words are rejoined with single spaces, so Fire Barrel matches the recipe's
            // FriendlyName even when typed with extra spaces.
            Craft(string.Join(' ', args));
            break;
        case "place":
            // Checking barrel first means a second place takes no Fire Barrel from the inventory.
            if (barrel != null || !inventory.TryRemoveItem(typeof(FireBarrelItem)))
            {
                throw Refusal(barrel != null ? "a barrel is already placed" : "no Fire Barrel in the inventory");
            }
            barrel = Item.Get<FireBarrelItem>().Place();
            var fuel = barrel.GetComponent<FuelSupplyComponent>();
            // Any other kind of tank throws InvalidCastException, which prints like a refusal.
            var chimney = (LiquidProducer)barrel.GetComponent<PipeComponent>().LiquidTanks[0];
            Console.WriteLine($"placed {barrel.FriendlyName}; minimap: {barrel.GetComponent<MinimapComponent>().Name}; " +
                $"fuel: {fuel.Inventory.Stacks.Count} slots for {string.Join(", ", fuel.FuelTypes.Select(x => Item.Get(x).FriendlyName))}; " +
                $"{chimney.Name}: {Item.Get(chimney.LiquidType).FriendlyName} out at {chimney.Output.Offset}");
            break;
        case "fuel":
            var (type, count) = (Find(args[0], "Item"), Count(args));
            if (!inventory.TryRemoveItems(type, count))
            {
                throw Refusal($"not {count} {args[0]} in the inventory");
            }
            // The items have already left the inventory, so a refusal here puts them back before
            // throwing.
            if (!Barrel().GetComponent<FuelSupplyComponent>().Inventory.TryAddItems(type, count))
            {
                inventory.TryAddItems(type, count);
                throw Refusal($"the fuel supply does not take {args[0]}");
            }
            Console.WriteLine($"{count} {args[0]} in the fuel supply");
            break;
        case "select":
            // The stack itself is stored, so once it is used up Context sees a null item.
            inventory.Toolbar.SelectedStack = args.Length == 0 ? null
                : inventory.Stacks.Find(x => x.Item?.Type == Find(args[0], "Item")) ?? throw Refusal($"no {args[0]} in the inventory");
            Console.WriteLine(args.Length == 0 ? "empty hand" : $"{args[0]} selected");
            break;
        case "left":
            Console.WriteLine(Barrel().OnActLeft(Context(null)));
            break;
        case "right":
        case "take":
            // take is a right click with TakeButton set to true; right sends no parameters.
            Console.WriteLine(Barrel().OnActRight(Context(command == "take" ? new() { ["TakeButton"] = true } : null)));
            // Only Destroy sets IsDestroyed, and clearing barrel lets place run again.
            if (barrel.IsDestroyed)
            {
                barrel = null;
                Console.WriteLine("the barrel is picked up");
            }
            break;
        case "tick":
            // tick 50 ticks fifty times and tick alone ticks once; a fire state that was never set
            // reads as out.
            for (var i = 0; i < Count(args, 0); i++)
            {
                Barrel().Tick();
            }
            Console.WriteLine($"fire: {(Barrel().AnimatedStates.GetValueOrDefault("FireBarrel") ? "burning" : "out")}; operating: {Barrel().Operating}");
            break;
        case "inv":
            foreach (var stack in inventory.Stacks.Where(x => x.Item != null))
            {
                Console.WriteLine($"{stack.Quantity} {stack.Item.FriendlyName}");
            }
            break;
        default:
            throw Refusal("unknown command");
    }
}

void Craft(string name)
{
    var recipe = CraftingComponent.Recipes.GetValueOrDefault(typeof(AnvilObject))?.Find(x => x.FriendlyName == name)
        ?? throw Refusal($"no recipe {name} at the anvil");
    // The first RequiresSkill the user falls short of refuses the craft; a skill never set counts
    // as level 0.
    var requires = recipe.GetType().GetCustomAttributes<RequiresSkillAttribute>().FirstOrDefault(x => user.Skills.GetValueOrDefault(x.SkillType) < x.Level);
    if (requires != null)
    {
        // MetalworkingSkill minus Skill gives Metalworking.
        throw Refusal($"{name} needs {requires.SkillType.Name[..^"Skill".Length]} level {requires.Level}");
    }
    var ingredients = string.Join(", ", recipe.Ingredients.Select(x => $"{Amount(x)} {x.Item.FriendlyName}"));
    // All ingredients are checked before any is removed, so a refused craft takes nothing.
    if (recipe.Ingredients.Any(x => inventory.TotalNumberOfItems(x.Item.Type) < Amount(x)))
    {
        throw Refusal($"{name} needs {ingredients}");
    }
    foreach (var ingredient in recipe.Ingredients)
    {
        inventory.TryRemoveItems(ingredient.Item.Type, Amount(ingredient));
    }
    foreach (var product in recipe.Products)
    {
        inventory.TryAddItems(product.Item.Type, Amount(product));
    }
    Console.WriteLine($"crafted {name} from {ingredients} in {recipe.CraftMinutes.GetCurrentValue(user)} minutes");
}

// Skill-modified quantities may be fractional and are rounded up: 17.5 becomes 18.
int Amount(CraftingElement element) => (int)Math.Ceiling(element.Quantity.GetCurrentValue(user));

// Returns the argument at index, or 1 when it is missing; a non-number throws FormatException.
int Count(string[] args, int index = 1) => args.Length > index ? int.Parse(args[index]) : 1;

// The match is case-sensitive with the suffix added: IronIngot gives IronIngotItem, while
// ironingot gives unknown item: ironingot.
Type Find(string name, string suffix) => types.Find(x => x.Name == name + suffix) ?? throw Refusal($"unknown {suffix.ToLowerInvariant()}: {name}");

Exception Refusal(string text) => new InvalidOperationException(text);

FireBarrelObject Barrel() => barrel ?? throw Refusal("no barrel is placed");

// SelectedItem is null for an empty hand or an emptied stack.
InteractionContext Context(Dictionary<string, object> parameters) =>
    new() { Player = player, SelectedItem = inventory.Toolbar.SelectedStack?.Item, Parameters = parameters };
