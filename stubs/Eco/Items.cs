// Stand-in for the Eco game server: items, stacks, inventories and the players that hold them.
using System.Collections.Concurrent;
using System.Text.RegularExpressions;
using Eco.Gameplay.Objects;
using Eco.Shared.Services;

namespace Eco.Gameplay.Items
{
    public abstract class Item
    {
        private static readonly ConcurrentDictionary<Type, Item> instances = new();

        public static T Get<T>() where T : Item => (T)Get(typeof(T));
        public static Item Get(Type type) => instances.GetOrAdd(type, x => (Item)Activator.CreateInstance(x));

        /// <summary>The class name without "Item", in words: IronIngotItem is "Iron Ingot".</summary>
        public virtual string FriendlyName => Regex.Replace(this.Type.Name[..^4], "(?<=.)([A-Z])", " $1");
        public virtual string Description => string.Empty;
        public virtual float Weight => 0;
        public Type Type => this.GetType();
    }

    public class WorldObjectItem<T> : Item where T : WorldObject, new()
    {
        public T Place()
        {
            var worldObject = new T();
            worldObject.Place();
            return worldObject;
        }
    }

    public class ItemStack
    {
        public Item Item { get; set; }
        public int Quantity { get; set; }
        public float Weight => this.Item == null ? 0 : this.Item.Weight * this.Quantity;
    }

    /// <summary>A number of slots, each holding one stack of one item type; with accepted types given, it takes only those.</summary>
    public class Inventory(int slots, params Type[] accepted)
    {
        public List<ItemStack> Stacks { get; } = Enumerable.Range(0, slots).Select(x => new ItemStack()).ToList();

        public bool TryAddItem(Type type) => this.TryAddItems(type, 1);

        public bool TryAddItems(Type type, int count)
        {
            if (count == 0)
            {
                return true;
            }
            var stack = this.Stacks.Find(x => x.Item?.Type == type) ?? this.Stacks.Find(x => x.Item == null);
            if (stack == null || (accepted.Length > 0 && !accepted.Contains(type)))
            {
                return false;
            }
            stack.Item = Item.Get(type);
            stack.Quantity += count;
            return true;
        }

        public bool TryRemoveItem(Type type) => this.TryRemoveItems(type, 1);

        public bool TryRemoveItems(ItemStack stack) => this.TryRemoveItems(stack.Item?.Type, stack.Quantity);

        public bool TryRemoveItems(Type type, int count)
        {
            if (count == 0)
            {
                return true;
            }
            var stack = this.Stacks.Find(x => x.Item?.Type == type);
            if (stack == null || stack.Quantity < count)
            {
                return false;
            }
            stack.Quantity -= count;
            if (stack.Quantity == 0)
            {
                stack.Item = null;
            }
            return true;
        }

        public void RemoveItems<T>(int quantity) where T : Item => this.TryRemoveItems(typeof(T), quantity);

        public int TotalNumberOfItems<T>() where T : Item => this.TotalNumberOfItems(typeof(T));

        public int TotalNumberOfItems(Type type) => this.Stacks.Where(x => x.Item?.Type == type).Sum(x => x.Quantity);
    }

    public class UserInventory(int slots) : Inventory(slots)
    {
        public Toolbar Toolbar { get; } = new();
    }

    public class Toolbar
    {
        /// <summary>One of the inventory's stacks, or null for an empty hand.</summary>
        public ItemStack SelectedStack { get; set; }
    }
}

namespace Eco.Gameplay.Players
{
    using Eco.Gameplay.Items;

    public class User(int slots)
    {
        public UserInventory Inventory { get; } = new(slots);
        /// <summary>The user's level in each skill type; a skill not listed is at level 0.</summary>
        public Dictionary<Type, int> Skills { get; } = new();
    }

    /// <summary>Shows what the server sends to the player on the console.</summary>
    public class Player(User user)
    {
        public User User { get; } = user;

        public void SendTemporaryErrorLoc(string text) => Console.WriteLine("! " + text);
        public void SendTemporaryMessageLoc(string text, ChatCategory category) => Console.WriteLine($"[{category}] {text}");
        public void OpenInfoPanel(string title, string text) => Console.WriteLine($"== {title} == {text}");
    }
}
