// Stand-in for the Eco game server: plugin interfaces and shared types, only what the mod and its host use.
namespace Eco.Core.Plugins.Interfaces
{
    public interface IModKitPlugin { string GetStatus(); }

    public interface IServerPlugin { }
}

namespace Eco.Shared.Serialization
{
    public class SerializedAttribute : Attribute { }
}

namespace Eco.Shared.Math
{
    public record struct Vector3i(int X, int Y, int Z)
    {
        public override string ToString() => $"({X},{Y},{Z})";
    }
}

namespace Eco.Shared.Services
{
    public enum ChatCategory { Usage }
}

// The mod imports these namespaces but uses nothing from them; each holds one type so that its usings compile.
namespace Eco.Shared.Localization { internal class Placeholder { } }
namespace Eco.Shared.Utils { internal class Placeholder { } }
namespace Eco.Gameplay.Modules { internal class Placeholder { } }
namespace Eco.Gameplay.Systems.Tooltip { internal class Placeholder { } }
