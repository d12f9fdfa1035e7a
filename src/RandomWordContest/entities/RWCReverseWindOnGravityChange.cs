/*
 * Keeps the scene's wind controller pointing with gravity. A GravityHelper listener reapplies the
 * module's correction on each gravity change, and Update does the same whenever the controller's
 * pattern changes.
 */
using Celeste.Mod.Entities;
using Microsoft.Xna.Framework;
using Monocle;
using MonoMod.Utils;

namespace Celeste.Mod.RandomWordContest {
    [CustomEntity("RandomWordContest/RWCReverseWindOnGravityChange")]
    public class RWCReverseWindOnGravityChange : Entity {
        /// <summary>
        /// Shared with the module and the contraption, which both overwrite it when they find or
        /// create a controller.
        /// </summary>
        internal static WindController windController;
        private WindController.Patterns lastPattern;
        public RWCReverseWindOnGravityChange(EntityData data, Vector2 offset) : base(data.Position + offset) {
            Add(RandomWordContestModule.GravityHelperExports.CreatePlayerGravityListener(GravityChanged));
        }

        private void GravityChanged(Player player, int gravityValue, float momentumMultiplier) {
            RandomWordContestModule.GravityChanged(windController, RandomWordContestModule.IsGravityNormal());
        }

        public override void Awake(Scene scene) {
            // The static may still hold a controller from an earlier scene, so it is replaced by
            // this scene's first controller, possibly null.
            if (windController?.Scene != scene) {
                windController = scene.Entities.FindFirst<WindController>();
            }
            base.Awake(scene);
        }

        public override void Update() {
            if (windController is null) return;
            WindController.Patterns pattern = DynamicData.For(windController).Get<WindController.Patterns>("pattern");
            // lastPattern starts at the enum default, so the first poll that sees any other
            // pattern triggers a correction.
            if (pattern != lastPattern) {
                lastPattern = pattern;
                RandomWordContestModule.GravityChanged(windController, RandomWordContestModule.IsGravityNormal());
            }
            base.Update();
        }
    }
}
