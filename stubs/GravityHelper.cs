// Stands in for the GravityHelper mod: the player's gravity and its listeners, exported through ModInterop.
using Celeste;
using Monocle;
using MonoMod.ModInterop;
using System;

namespace GravityHelper {
    [ModExportName("GravityHelper")]
    public static class GravityHelperExports {
        private static int playerGravity;

        public static int GetPlayerGravity() => playerGravity;
        public static Component CreatePlayerGravityListener(Action<Player, int, float> gravityChanged) => new PlayerGravityListener { GravityChanged = gravityChanged };

        /// <summary>
        /// The momentum multiplier only reaches listeners here; GravityHelper also scales the
        /// player's speed by it.
        /// </summary>
        public static void SetPlayerGravity(int gravity, float momentumMultiplier) {
            playerGravity = gravity;
            Player player = Engine.Scene?.Tracker.GetEntity<Player>();
            foreach (Entity entity in Engine.Scene?.Entities.ToArray() ?? [])
                entity.Get<PlayerGravityListener>()?.GravityChanged(player, gravity, momentumMultiplier);
        }

        private class PlayerGravityListener : Component {
            public Action<Player, int, float> GravityChanged;
        }
    }
}
