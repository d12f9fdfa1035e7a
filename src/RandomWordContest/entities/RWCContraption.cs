/*
 * A global, non-colliding entity that follows the player. Each Talk press cycles it through four
 * two-frame sprite loops and sets the scene's wind pattern to match. Loop 0 maps to Up wind, loop
 * 2 to Down, and loops 1 and 3 to None. While on loop 0 or 2, Update reapplies the pattern
 * whenever something else changes it. Awake and onGainLeader keep the player's leader down to a
 * single contraption, and losing the leader moves it to the respawn point.
 */
using Celeste.Mod.Entities;
using Microsoft.Xna.Framework;
using Monocle;
using MonoMod.Utils;

namespace Celeste.Mod.RandomWordContest {
    [CustomEntity("RandomWordContest/Contraption")]
    public class RWCContraption : Entity {
        Sprite sprite;
        Follower follower;
        string[] spriteLoopNames;
        /// <summary>
        /// Index into spriteLoopNames; SetWindPattern also uses it to pick the wind pattern.
        /// </summary>
        int currLoop = 0;
        /// <summary>
        /// Holds Talk's pressed state from the previous Update, so a single press advances the loop
        /// only once.
        /// </summary>
        bool inputPressed = false;
        public RWCContraption(EntityData data, Vector2 offset) : base(data.Position + offset) {
            Tag = Tags.Global;
            Add(follower = new Follower(new EntityID(data.Level.Name, data.ID), onGainLeader, onLoseLeader));
            Collidable = false;
            Depth = Depths.Above;
            sprite = new Sprite(GFX.Game, "decals/RWC2023/zaldarex/the_contraption_inner");
            sprite.AddLoop("RWC_contraption_X", 0.5f, GFX.Game["decals/RWC2023/zaldarex/the_contraption_inner0"], GFX.Game["decals/RWC2023/zaldarex/the_contraption_inner1"]);
            sprite.AddLoop("RWC_contraption_U", 0.5f, GFX.Game["decals/RWC2023/zaldarex/the_contraption_inner3"], GFX.Game["decals/RWC2023/zaldarex/the_contraption_inner2"]);
            sprite.AddLoop("RWC_contraption_O", 0.5f, GFX.Game["decals/RWC2023/zaldarex/the_contraption_inner5"], GFX.Game["decals/RWC2023/zaldarex/the_contraption_inner4"]);
            sprite.AddLoop("RWC_contraption_D", 0.5f, GFX.Game["decals/RWC2023/zaldarex/the_contraption_inner7"], GFX.Game["decals/RWC2023/zaldarex/the_contraption_inner6"]);
            spriteLoopNames = new string[] { "RWC_contraption_X", "RWC_contraption_U", "RWC_contraption_O", "RWC_contraption_D" };
            Add(sprite);
            sprite.Justify = new Vector2(.5f, 1);
            sprite.Play("RWC_contraption_X");
        }
        private void onGainLeader() {
            // The lambda's parameter shadows the field. The count includes this follower, so a
            // second contraption that joins the same leader drops itself.
            if (follower.Leader.Followers.FindAll(follower => follower.Entity is RWCContraption).Count > 1) {
                follower.Leader.LoseFollower(follower);
                RemoveSelf();
            }
        }

        private void onLoseLeader() {
            // Keeps the current position when the scene is not a Level.
            Position = (Engine.Scene as Level)?.Session.RespawnPoint ?? Position;
        }
        void SetWindPattern (int loopnr) {
            // Loop 0 gives Up, loop 2 gives Down, and loops 1 and 3 stay None.
            WindController.Patterns targetPattern = WindController.Patterns.None;switch (loopnr) {case 0: targetPattern = WindController.Patterns.Up; break; case 2: targetPattern = WindController.Patterns.Down; break; }
            WindController windController = Engine.Scene.Entities.FindFirst<WindController>();
            if (windController == null) {
                // A newly created controller is also stored in the shared static field so that the
                // wind-reversal entity tracks it.
                windController = new WindController(targetPattern);
                RWCReverseWindOnGravityChange.windController = windController;
                Scene.Add(windController);
            } else {
                windController.SetPattern(targetPattern);
                RandomWordContestModule.GravityChanged(windController, RandomWordContestModule.IsGravityNormal());
            }
        }
        public override void Update() {
            base.Update();
            Player player = Engine.Scene.Tracker.GetEntity<Player>();
            // Nothing happens without a player or while the level is paused.
            if (player == null || Engine.Scene is Level level && level.Paused) return;
            if (!follower.HasLeader) {
                player.Leader.GainFollower(follower);
            }
            if (Input.Talk.Pressed && !inputPressed) {
                inputPressed = true;
                // Wraps after the last loop: 0, 1, 2, 3, then back to 0.
                currLoop = (currLoop + 1) % spriteLoopNames.Length;
                sprite.Play(spriteLoopNames[currLoop]);
                SetWindPattern(currLoop);
            } else {
                WindController windController = Engine.Scene.Entities.FindFirst<WindController>();
                if (windController != null) {
                    WindController.Patterns pattern = DynamicData.For(windController).Get<WindController.Patterns>("pattern");
                    // Only loops 0 and 2 are enforced, so a pattern change made elsewhere is
                    // overridden on the next frame; loops 1 and 3 accept any pattern.
                    if ((currLoop == 0 && pattern != WindController.Patterns.Up) || (currLoop == 2 && pattern != WindController.Patterns.Down)) SetWindPattern(currLoop);
                }
            }
            inputPressed = Input.Talk.Pressed;
        }
        public override void Awake(Scene scene) {
            base.Awake(scene);
            Leader leader = scene.Tracker?.GetEntity<Player>()?.Leader;
            if (leader != null) {
                // A contraption already following the player wins, and this copy removes itself;
                // with no player, neither happens.
                if (!leader.HasFollower<RWCContraption>()) leader.GainFollower(follower);
                else RemoveSelf();
            }
        }
    }
}
