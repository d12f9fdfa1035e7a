/*
 * Registers the mod module, loads GravityHelper's exported functions through ModInterop, and hooks
 * wind triggers so that the vanilla wind controller's vertical direction follows the player's
 * gravity. When the player enters a wind trigger, the original handler runs first. The scene's
 * WindController is then stored in a static field that the wind-reversal entity also uses, and its
 * target vertical speed is flipped to match the current gravity. The contraption and the
 * wind-reversal entity call IsGravityNormal and GravityChanged again whenever the pattern or the
 * gravity changes.
 */
using Celeste;
using Celeste.Mod;
using Microsoft.Xna.Framework;
using MonoMod.ModInterop;
using MonoMod.Utils;
using Monocle;
using System;

namespace Celeste.Mod.RandomWordContest {
    public class RandomWordContestModule : EverestModule {

        public static RandomWordContestModule Instance { get; private set; }

        public override Type SettingsType => typeof(RandomWordContestModuleSettings);
        public static RandomWordContestModuleSettings Settings => (RandomWordContestModuleSettings) Instance._Settings;

        public override Type SessionType => typeof(RandomWordContestModuleSession);
        public static RandomWordContestModuleSession Session => (RandomWordContestModuleSession) Instance._Session;

        public RandomWordContestModule() {
            Instance = this;
        }

        public override void Load() {
            // ModInterop fills the GravityHelperExports delegates from the mod that exports under
            // "GravityHelper"; when that mod is absent, the delegates stay null.
            typeof(GravityHelperExports).ModInterop();
            On.Celeste.WindTrigger.OnEnter += WindTrigger_OnEnter;
        }

        private void WindTrigger_OnEnter(On.Celeste.WindTrigger.orig_OnEnter orig, WindTrigger self, Player player) {
            orig(self, player);
            RWCReverseWindOnGravityChange.windController = self.Scene.Entities.FindFirst<WindController>();
            GravityChanged(RWCReverseWindOnGravityChange.windController, IsGravityNormal());
            // The ambience parameter "wind_direction" is forced to 0 only when a wind-reversal
            // entity is present in the scene.
            if (self.Scene.Entities.FindFirst<RWCReverseWindOnGravityChange>() != null)
                Audio.SetParameter(Audio.CurrentAmbienceEventInstance, "wind_direction", 0);
        }

        public override void Unload() {
            On.Celeste.WindTrigger.OnEnter -= WindTrigger_OnEnter;
        }

        internal static bool IsGravityNormal() {
            // A missing GravityHelper leaves the delegate null, which falls back to 0 and counts
            // as normal gravity; any nonzero value counts as inverted.
            return (GravityHelperExports.GetPlayerGravity?.Invoke() ?? 0) == 0;
        }

        internal static void GravityChanged(WindController windController, bool normalGravity) {
            if (windController != null) {
                DynamicData windData = DynamicData.For(windController);
                Vector2 targetSpeed = windData.Get<Vector2>("targetSpeed");
                WindController.Patterns pattern = windData.Get<WindController.Patterns>("pattern");
                // Screen Y grows downward, so Up and Space want a negative Y under normal gravity
                // and a positive Y when inverted, and Down wants the reverse; for example, Up with
                // Y = -400 under inverted gravity becomes 400.
                switch (pattern) {
                    case WindController.Patterns.Up:
                        if (targetSpeed.Y > 0 && normalGravity)
                            targetSpeed.Y *= -1;
                        if (targetSpeed.Y < 0 && !normalGravity)
                            targetSpeed.Y *= -1;
                        break;
                    case WindController.Patterns.Down:
                        if (targetSpeed.Y < 0 && normalGravity)
                            targetSpeed.Y *= -1;
                        if (targetSpeed.Y > 0 && !normalGravity)
                            targetSpeed.Y *= -1;
                        break;
                    case WindController.Patterns.Space:
                        if (targetSpeed.Y > 0 && normalGravity)
                            targetSpeed.Y *= -1;
                        if (targetSpeed.Y < 0 && !normalGravity)
                            targetSpeed.Y *= -1;
                        break;
                    // Other patterns return here and leave targetSpeed unwritten.
                    default: return;
                }
                windData.Set("targetSpeed", targetSpeed);
            }
        }
        [ModImportName("GravityHelper")]
        public static class GravityHelperExports {
            public static Func<int> GetPlayerGravity;
            public static Func<Action<Player, int, float>, Component> CreatePlayerGravityListener;
        }
    }
}
