// Stand-in for the Eco game server: recipes, skills and the values that skills modify.
using Eco.Gameplay.DynamicValues;
using Eco.Gameplay.Players;
using Eco.Gameplay.Skills;

namespace Eco.Gameplay.Items
{
    public class Recipe
    {
        public CraftingElement[] Products { get; set; }
        public CraftingElement[] Ingredients { get; set; }
        public IDynamicValue CraftMinutes { get; set; }
        public string FriendlyName { get; private set; }

        public void Initialize(string name, Type recipeType) => this.FriendlyName = name;

        public static IDynamicValue CreateCraftTimeValue(Type recipeType, string link, float minutes, Type speedSkill) =>
            new SkillModifiedValue(minutes, Skill.MultiplicativeStrategy, speedSkill);
    }

    public class CraftingElement(Item item, IDynamicValue quantity)
    {
        public Item Item { get; } = item;
        public IDynamicValue Quantity { get; } = quantity;
    }

    public class CraftingElement<T>(IDynamicValue quantity) : CraftingElement(Item.Get<T>(), quantity) where T : Item
    {
        public CraftingElement(int quantity) : this(new ConstantValue(quantity)) { }

        public CraftingElement(Type skill, float quantity, MultiplicativeStrategy strategy) : this(new SkillModifiedValue(quantity, strategy, skill)) { }
    }
}

namespace Eco.Gameplay.DynamicValues
{
    public interface IDynamicValue
    {
        float GetCurrentValue(User user);
    }

    public class ConstantValue(float value) : IDynamicValue
    {
        public float GetCurrentValue(User user) => value;
    }

    /// <summary>The written value at skill level 0, changed by the strategy at the user's level in the skill.</summary>
    public class SkillModifiedValue(float value, MultiplicativeStrategy strategy, Type skill) : IDynamicValue
    {
        public float GetCurrentValue(User user) => strategy.Modify(value, user.Skills.GetValueOrDefault(skill));
    }

    /// <summary>Multiplies a value by the factor for a skill level; levels past the last factor keep the last.</summary>
    public class MultiplicativeStrategy(params float[] factors)
    {
        public float Modify(float value, int level) => value * factors[Math.Min(level, factors.Length - 1)];
    }
}

namespace Eco.Gameplay.Skills
{
    public abstract class Skill
    {
        public static readonly MultiplicativeStrategy MultiplicativeStrategy = new(1, 0.8f, 0.7f, 0.6f, 0.5f, 0.4f);
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequiresSkillAttribute(Type skillType, int level) : Attribute
    {
        public Type SkillType { get; } = skillType;
        public int Level { get; } = level;
    }
}

namespace Eco.Gameplay.Systems.TextLinks
{
    using Eco.Gameplay.Items;

    public static class TextLinkExtensions
    {
        public static string UILink(this Item item) => $"<link=\"{item.Type.Name}\">{item.FriendlyName}</link>";
    }
}
