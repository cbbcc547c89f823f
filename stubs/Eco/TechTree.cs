// Stand-in for the Eco game server: the parts of the game's own tech tree that the mod uses. Weights are in grams.
using Eco.Gameplay.Items;
using Eco.Gameplay.Objects;
using Eco.Gameplay.Skills;

namespace Eco.Mods.TechTree
{
    public class ArrowItem : Item { public override float Weight => 100; }
    public class BoardItem : Item { public override float Weight => 1000; }
    public class CharcoalItem : Item { public override float Weight => 1000; }
    public class CoalItem : Item { public override float Weight => 1000; }
    public class LogItem : Item { public override float Weight => 10000; }
    public class LumberItem : Item { public override float Weight => 1000; }
    public class IronIngotItem : Item { public override float Weight => 2000; }

    public class AnvilObject : WorldObject { }

    public class MetalworkingSkill : Skill { }
    public class MetalworkingEfficiencySkill : Skill { }
    public class MetalworkingSpeedSkill : Skill { }
}
