// Stand-in for the Eco game server: world objects, their blocks and a player's clicks on them.
using System.Reflection;
using Eco.Gameplay.Interactions;
using Eco.Gameplay.Players;
using Eco.Shared.Math;

namespace Eco.Gameplay.Objects
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponentAttribute(Type type) : Attribute
    {
        public Type Type { get; } = type;
    }

    public class BlockOccupancy(Vector3i offset, Type blockType)
    {
        public Vector3i Offset { get; set; } = offset;
        public Type BlockType { get; set; } = blockType;
        public string Name { get; set; }
    }

    public class WorldObjectBlock { }

    public abstract class WorldObject
    {
        private static readonly Dictionary<Type, List<BlockOccupancy>> occupancies = new();
        private readonly List<object> components;

        protected bool operating;

        protected WorldObject()
        {
            this.components = this.GetType().GetCustomAttributes<RequireComponentAttribute>().Select(x => Activator.CreateInstance(x.Type)).ToList();
        }

        public static void AddOccupancyList(Type type, BlockOccupancy[] occupancy) => occupancies[type] = occupancy.ToList();

        public List<BlockOccupancy> Occupancy => occupancies[this.GetType()];
        public virtual string FriendlyName => this.GetType().Name;
        public bool Operating => this.operating;
        public Dictionary<string, bool> AnimatedStates { get; } = new();
        public bool IsDestroyed { get; private set; }

        public T GetComponent<T>() => this.components.OfType<T>().FirstOrDefault();
        public void SetAnimatedState(string name, bool on) => this.AnimatedStates[name] = on;

        internal void Place() => this.Initialize();
        protected virtual void Initialize() { }
        public virtual void Tick() { }
        public virtual void Destroy() => this.IsDestroyed = true;
        public virtual InteractResult OnActLeft(InteractionContext context) => InteractResult.NoOp;
        public virtual InteractResult OnActRight(InteractionContext context) => InteractResult.NoOp;
    }
}

namespace Eco.Gameplay.Interactions
{
    using Eco.Gameplay.Items;

    public enum InteractResult { Success, NoOp }

    public class InteractionContext
    {
        public Player Player { get; set; }
        public Item SelectedItem { get; set; }
        public Dictionary<string, object> Parameters { get; set; }
    }
}
