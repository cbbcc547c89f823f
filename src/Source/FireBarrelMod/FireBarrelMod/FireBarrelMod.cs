/*
 * Defines a placeable fire barrel that burns off thrown-in items while it has fuel, together with
 * its inventory item and its anvil recipe. Left-clicking with an item adds weight to a serialized
 * garbage total. Each tick lowers that total while the fuel supply has energy. Right-clicking
 * either shows a colored percent-full panel or, when the interaction carries a TakeButton
 * parameter, picks the barrel up. Pickup works only once the garbage total is near zero: the fuel
 * items go back to the player, then the barrel item, and the world object is destroyed.
 * CheckFireEnabled is the single place that decides whether burning happens, and it also keeps the
 * animation, the operating flag and the non-negative total in step.
 */
namespace Eco.Mods.TechTree
{
    using System;
    using System.Collections.Generic;
    using Eco.Core.Plugins.Interfaces;
    using Eco.Gameplay.Components;
    using Eco.Gameplay.DynamicValues;
    using Eco.Gameplay.Interactions;
    using Eco.Gameplay.Items;
    using Eco.Gameplay.Minimap;
    using Eco.Gameplay.Modules;
    using Eco.Gameplay.Objects;
    using Eco.Gameplay.Players;
    using Eco.Gameplay.Skills;
    using Eco.Gameplay.Systems.TextLinks;
    using Eco.Gameplay.Pipes.LiquidComponents;
    using Eco.Gameplay.Pipes.Gases;
    using Eco.Gameplay.Systems.Tooltip;
    using Eco.Shared.Localization;
    using Eco.Shared.Math;
    using Eco.Shared.Serialization;
    using Eco.Shared.Services;
    using Eco.Shared.Utils;

    /// <summary>
    /// World object whose required components are configured in Initialize; its footprint is the
    /// base block plus a block two above it named ChimneyOut, which the pipe system uses as the
    /// smog outlet.
    /// </summary>
    [Serialized]
    [RequireComponent(typeof(AttachmentComponent))]
    [RequireComponent(typeof(MinimapComponent))]
    [RequireComponent(typeof(PipeComponent))]
    [RequireComponent(typeof(FuelSupplyComponent))]
    [RequireComponent(typeof(FuelConsumptionComponent))]
    [RequireComponent(typeof(AirPollutionComponent))]
    public class FireBarrelObject : WorldObject, IModKitPlugin, IServerPlugin
    {
        #region IWorldObject implementation

        public override string FriendlyName
        {
            get
            {
                return "Fire Barrel";
            }
        }

        public string GetStatus()
        {
            return string.Empty;
        }
        #endregion
        #region Setup

        /// <summary>
        /// Fuel item types the barrel accepts. AddItemsFromBarrel returns the same six types one by
        /// one, so a type added here also needs a matching block there to be handed back on pickup.
        /// </summary>
        private static Type[] fuelTypeList;

        /// <summary>
        /// Runs once for the type, before any instance exists, so the occupancy list is registered
        /// before Initialize looks up ChimneyOut.
        /// </summary>
        static FireBarrelObject()
        {
            fuelTypeList = new Type[] { typeof(ArrowItem), typeof(BoardItem), typeof(CharcoalItem), typeof(CoalItem), typeof(LogItem), typeof(LumberItem) };


            WorldObject.AddOccupancyList(typeof(FireBarrelObject), new BlockOccupancy[]
            {
                new BlockOccupancy(new Vector3i(0,0,0), typeof(WorldObjectBlock)),
                new BlockOccupancy(new Vector3i(0,2,0), typeof(WorldObjectBlock)) { Name = "ChimneyOut" }
            });
        }

        /// <summary>
        /// Sets up each required component. Initialize depends on the static constructor's
        /// ChimneyOut entry and must run before the pipe component is used.
        /// </summary>
        protected override void Initialize()
        {
            this.GetComponent<MinimapComponent>().Initialize("Fire Barrel");
            this.GetComponent<FuelSupplyComponent>().Initialize(4, fuelTypeList);
            this.GetComponent<FuelConsumptionComponent>().Initialize(20);
            this.GetComponent<AirPollutionComponent>().Initialize(0.1f);

            // Looks up the chimney block by name, so this string must match the Name given in the
            // static constructor.
            var modelOccupancy = this.Occupancy.Find(x => x.Name == "ChimneyOut");
            modelOccupancy.Offset = new Vector3i(0, 2, 0);
            modelOccupancy.BlockType = typeof(WorldObjectBlock);

            // Creates a producer that emits SmogItem through the ChimneyOut block, then hands it
            // to the pipe component as its only tank.
            LiquidProducer chimney = new LiquidProducer("Chimney", typeof(SmogItem), 100, null, modelOccupancy, 0.06944445f, 5f);
            var liquidTanks = new List<LiquidTank> { chimney };
            this.GetComponent<PipeComponent>().Initialize(liquidTanks);
        }
        #endregion


        /// <summary>
        /// Cached result of the last CheckFireEnabled call; it is recomputed on every tick and
        /// never read before being set there.
        /// </summary>
        [Serialized]
        private bool fireEnabled;

        /// <summary>
        /// Running sum of the weights of items thrown in. Fullness checks divide it by 1000 and
        /// compare against 9.9, while ShowInfo treats 10 (a total of 10000) as 100%.
        /// </summary>
        [Serialized]
        private float garbageWeightFloat;
        

        /// <summary>
        /// Destroy the barrel.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
        }

        /// <summary>
        /// Burn off garbage while the fire is lit.
        /// </summary>
        public override void Tick()
        {
            // The base tick runs first; CheckFireEnabled is then called on every tick so the
            // animation state follows fuel and garbage even when nothing burns.
            base.Tick();
            if(CheckFireEnabled() == true)
            {
                // The total can dip below zero here. For example, at 3 it goes to 1 and then to
                // -1, and the next tick's CheckFireEnabled clamps it to 0 and turns the fire off.
                this.garbageWeightFloat -= 2.0f;
            }

        }

        #region Interactions
        /// <summary>
        /// Determine the action being performed on the fire barrel.
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override InteractResult OnActRight(InteractionContext context)
        {
            // Parameters is null-checked first because ContainsKey is called on it; any
            // right-click without TakeButton shows the info panel.
            if (context.Parameters != null && context.Parameters.ContainsKey("TakeButton"))
            {
                this.TakeBarrel(context);
                return InteractResult.Success;
            }
            else
            {
                this.ShowInfo(context);
                return InteractResult.Success;
            }
        }

        /// <summary>
        /// Trash added to the barrel.
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override InteractResult OnActLeft(InteractionContext context)
        {
            // An empty hand returns NoOp, so nothing is added and no message is sent.
            if(context.SelectedItem != null)
            {
                var currentItemName = context.SelectedItem.FriendlyName;
                // Stack mode is decided from the whole selected stack's weight before the fullness
                // check, so a stack that would overflow is handled one item at a time.
                var stackMode = CheckStackMode(context.Player.User.Inventory.Toolbar.SelectedStack.Weight);
                //Check to ensure no adding to full barrel.
                if ((this.garbageWeightFloat / 1000.0f) < 9.9f)
                {
                    // Adding is allowed while total/1000 is below 9.9; a total of 9800 is
                    // accepted, while 9950 is refused with the error below.
                    this.AddTrash(context, currentItemName, stackMode);
                }
                else
                {
                    context.Player.SendTemporaryErrorLoc("The barrel is full.");
                }
                return InteractResult.Success;
            }
            return InteractResult.NoOp;
        }

        /// <summary>
        /// In stack mode, adds the whole selected stack's weight and removes that stack. Otherwise
        /// it adds one item's weight and removes one item of that type. For example, with 6000
        /// already inside and a stack weighing 5000, 6 + 5 is not under 9.9, so only a single item
        /// goes in.
        /// </summary>
        private void AddTrash(InteractionContext context, string currentItemName, bool stackMode)
        {
            if (stackMode == true)
            {
                // The weight and quantity are read from the selected stack before it is removed,
                // so they describe the stack being thrown in.
                this.garbageWeightFloat += context.Player.User.Inventory.Toolbar.SelectedStack.Weight;
                context.Player.SendTemporaryMessageLoc("You threw " + context.Player.User.Inventory.Toolbar.SelectedStack.Quantity.ToString() + " " + currentItemName + " into the fire barrel.", ChatCategory.Usage);
                context.Player.User.Inventory.TryRemoveItems(context.Player.User.Inventory.Toolbar.SelectedStack);
            }
            else
            {
                this.garbageWeightFloat += context.SelectedItem.Weight;
                context.Player.SendTemporaryMessageLoc("You threw " + currentItemName + " into the fire barrel.", ChatCategory.Usage);
                context.Player.User.Inventory.TryRemoveItem(context.SelectedItem.Type);
            }
            return;
        }

        /// <summary>
        /// Check stack sizes to ensure no more added trash.
        /// </summary>
        /// <param name="selectedStackWeight"></param>
        /// <returns></returns>
        private bool CheckStackMode(float selectedStackWeight)
        {
            bool stackMode = false;
            if((this.garbageWeightFloat/1000.0f + selectedStackWeight/1000.0f)<9.9f)
            {
                stackMode = true;
            }
            else
            {
                stackMode = false;
            }
            return stackMode;
        }

        /// <summary>
        /// Take the barrel, and add items back to user.
        /// </summary>
        /// <param name="context"></param>
        private void TakeBarrel(InteractionContext context)
        {
            // A small threshold is used instead of exactly zero because the total is a float;
            // Tick's clamp leaves a burnt-out barrel at exactly 0.
            if(this.garbageWeightFloat < 0.01f)
            {
                this.AddItemsFromBarrel(context);
            }
            else
            {
                context.Player.SendTemporaryErrorLoc("You can not pick up the barrel with trash already in it.");
            }
        }

        /// <summary>
        /// Handles each fuel type on its own. The full count of a type is added to the player's
        /// inventory, and only if that succeeds is it removed from the barrel's fuel inventory. A
        /// failure for one type sends an error but does not stop the other types, so a partial
        /// pickup leaves the barrel standing with the remaining fuel.
        /// </summary>
        private void AddItemsFromBarrel(InteractionContext context)
        {
            FuelSupplyComponent barrelFuelSupply = this.GetComponent<FuelSupplyComponent>();
            bool addFirewood = false;
            bool addLumber = false;
            bool addArrows = false;
            bool addBoards = false;
            bool addCharcoal = false;
            bool addCoal = false;

            //Firewood
            if (context.Player.User.Inventory.TryAddItems(typeof(LogItem), barrelFuelSupply.Inventory.TotalNumberOfItems<LogItem>()))
            {
                barrelFuelSupply.Inventory.RemoveItems<LogItem>(quantity: barrelFuelSupply.Inventory.TotalNumberOfItems<LogItem>());
                addFirewood = true;
            }
            else
            {
                context.Player.SendTemporaryErrorLoc("You do not have enough inventory space to pick up all of the logs.");
            }
            //Lumber
            if (context.Player.User.Inventory.TryAddItems(typeof(LumberItem), barrelFuelSupply.Inventory.TotalNumberOfItems<LumberItem>()))
            {
                barrelFuelSupply.Inventory.RemoveItems<LumberItem>(quantity: barrelFuelSupply.Inventory.TotalNumberOfItems<LumberItem>());
                addLumber = true;
            }
            else
            {
                context.Player.SendTemporaryErrorLoc("You do not have enough inventory space to pick up all of the lumber.");
            }
            //Arrows
            if (context.Player.User.Inventory.TryAddItems(typeof(ArrowItem), barrelFuelSupply.Inventory.TotalNumberOfItems<ArrowItem>()))
            {
                barrelFuelSupply.Inventory.RemoveItems<ArrowItem>(quantity: barrelFuelSupply.Inventory.TotalNumberOfItems<ArrowItem>());
                addArrows = true;
            }
            else
            {
                context.Player.SendTemporaryErrorLoc("You do not have enough inventory space to pick up all of the arrows.");
            }
            //Boards
            if (context.Player.User.Inventory.TryAddItems(typeof(BoardItem), barrelFuelSupply.Inventory.TotalNumberOfItems<BoardItem>()))
            {
                barrelFuelSupply.Inventory.RemoveItems<BoardItem>(quantity: barrelFuelSupply.Inventory.TotalNumberOfItems<BoardItem>());
                addBoards = true;
            }
            else
            {
                context.Player.SendTemporaryErrorLoc("You do not have enough inventory space to pick up all of the boards.");
            }
            //Charcoal
            if (context.Player.User.Inventory.TryAddItems(typeof(CharcoalItem), barrelFuelSupply.Inventory.TotalNumberOfItems<CharcoalItem>()))
            {
                barrelFuelSupply.Inventory.RemoveItems<CharcoalItem>(quantity: barrelFuelSupply.Inventory.TotalNumberOfItems<CharcoalItem>());
                addCharcoal = true;
            }
            else
            {
                context.Player.SendTemporaryErrorLoc("You do not have enough inventory space to pick up all of the charcoal.");
            }
            //Coal
            if (context.Player.User.Inventory.TryAddItems(typeof(CoalItem), barrelFuelSupply.Inventory.TotalNumberOfItems<CoalItem>()))
            {
                barrelFuelSupply.Inventory.RemoveItems<CoalItem>(quantity: barrelFuelSupply.Inventory.TotalNumberOfItems<CoalItem>());
                addCoal = true;
            }
            else
            {
                context.Player.SendTemporaryErrorLoc("You do not have enough inventory space to pick up all of the coal.");
            }

            // The barrel item is granted only when all six fuel types were moved.
            if (addFirewood && addLumber && addArrows && addBoards && addCharcoal && addCoal)
            {
                //Add the FireBarrel back to inventory if all the other items were emptied
                if (context.Player.User.Inventory.TryAddItem(typeof(FireBarrelItem)))
                {
                    // Destroy runs only after the barrel item has been added, so the player is not
                    // left without it.
                    this.Destroy();
                }
                else
                {
                    context.Player.SendTemporaryErrorLoc("You do not have enough inventory space to pick up the fire barrel.");
                }
            }
            return;
        }


        /// <summary>
        /// Show information about the Fire Barrel.
        /// </summary>
        /// <param name="context"></param>
        private void ShowInfo(InteractionContext context)
        {
            // Percent full works out to total/100; for example, a total of 2500 gives 25%, which
            // falls in the second color band.
            float currentGarbagePercent = ((this.garbageWeightFloat / 1000.0f) / 10.0f) * 100.0f;
            // Rounding to two decimals keeps the panel text short.
            currentGarbagePercent = (float)Math.Round(currentGarbagePercent, 2);
            // The color tag from GetColor opens before the size tag and wraps the whole percent
            // line.
            context.Player.OpenInfoPanel("Fire Barrel Info", GetColor(currentGarbagePercent) + "<size=50>" + currentGarbagePercent.ToString() + "% full</size>");
        }

        /// <summary>
        /// Check if the fire animation should be on.
        /// </summary>
        /// <returns></returns>
        private bool CheckFireEnabled()
        {
            // Burning needs both positive fuel energy and positive garbage. A negative total is
            // reset to 0, and every other case, such as zero garbage or no energy, simply turns
            // the fire off.
            if(this.GetComponent<FuelSupplyComponent>().Energy > 0.0f && this.garbageWeightFloat > 0.0f)
            {
                this.fireEnabled = true;
            }
            else if(this.garbageWeightFloat < 0.0f)
            {
                this.garbageWeightFloat = 0.0f;
                this.fireEnabled = false;
            }
            else
            {
                this.fireEnabled = false;
            }
            // The animation and the inherited operating flag are updated on every call, so both
            // stay in step with the barrel's burning state.
            this.SetAnimatedState("FireBarrel", this.fireEnabled);
            this.operating = this.fireEnabled;
            return fireEnabled;
        }

        #endregion
        #region Utility

        /// <summary>
        /// Returns the color based on how much trash is in the barrel.
        /// </summary>
        /// <param name="garbagePercent"></param>
        /// <returns>Text color tag to be formatted with eco OpenInfoPanel.</returns>
        private string GetColor(float garbagePercent)
        {
            // Picks a color tag from 25-point bands of the percent. A value that matches no band,
            // such as NaN, yields the empty string, so the panel shows no color tag.
            string returnColor = "";
            if(garbagePercent < 25.0f)
            {
                returnColor = "<color=#ffffff>"; //white
            }
            else if(garbagePercent >= 25.0f && garbagePercent < 50.0f)
            {
                returnColor = "<color=#33cc33>"; //Green
            }
            else if (garbagePercent >= 50.0f && garbagePercent < 75.0f)
            {
                returnColor = "<color=#ffff00>"; //Yellow
            }
            else if (garbagePercent >= 75.0f && garbagePercent < 100.0f)
            {
                returnColor = "<color=#ff6600>"; //Orange
            }
            else if (garbagePercent >= 100.0f)
            {
                returnColor = "<color=#ff0000>"; //Red
            }
            return returnColor;
        }
        #endregion
    }

    /// <summary>
    /// Inventory item that places a FireBarrelObject; AddItemsFromBarrel gives one back when the
    /// barrel is picked up.
    /// </summary>
    [Serialized]
    public class FireBarrelItem : WorldObjectItem<FireBarrelObject>
    {
        public override string FriendlyName { get { return "Fire Barrel"; } }

        public override string Description { get { return "A barrel you can burn trash items in."; } }
    }

    /// <summary>
    /// Crafting the barrel requires Metalworking at level 1.
    /// </summary>
    [RequiresSkill(typeof(MetalworkingSkill), 1)]
    public class FireBarrelRecipe : Recipe
    {
        public FireBarrelRecipe()
        {
            this.Products = new CraftingElement[]
            {
                new CraftingElement<FireBarrelItem>(1),
            };
            // Needs 25 iron ingots as the base amount, scaled by the efficiency skill's
            // multiplicative strategy.
            this.Ingredients = new CraftingElement[]
            {
                new CraftingElement<IronIngotItem>(typeof(MetalworkingEfficiencySkill), 25.0f, MetalworkingEfficiencySkill.MultiplicativeStrategy),
            };

            // Base craft time of 5 minutes, adjusted by the metalworking speed skill.
            this.CraftMinutes = Recipe.CreateCraftTimeValue(typeof(FireBarrelRecipe), Item.Get<FireBarrelItem>().UILink(), 5.0f, typeof(MetalworkingSpeedSkill));

            this.Initialize("Fire Barrel", typeof(FireBarrelRecipe));

            // Registers the recipe with the anvil, so the barrel can only be crafted there.
            CraftingComponent.AddRecipe(typeof(AnvilObject), this);
        }
    }
}
