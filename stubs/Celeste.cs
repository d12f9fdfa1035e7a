// Stands in for Celeste, FMOD and the generated On.Celeste hooks, as far as the mod calls them.
using FMOD.Studio;
using Microsoft.Xna.Framework;
using Monocle;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Celeste {
    public record struct EntityID(string Level, int ID);

    public class LevelData {
        public string Name;
    }

    public class EntityData {
        public int ID;
        public LevelData Level;
        public Vector2 Position;
    }

    public class Session {
        public Vector2? RespawnPoint;
    }

    public class Level : Scene {
        public Session Session = new();
        /// <summary>
        /// Paused is a bare flag here that the inherited Update ignores, while Celeste's Level
        /// skips most entity updates while paused.
        /// </summary>
        public bool Paused;
    }

    public static class Tags {
        public const int Global = 1;
    }

    public static class Depths {
        public const int Above = -1000;
    }

    public static class GFX {
        public static Atlas Game = new(Path.Combine(AppContext.BaseDirectory, "Graphics", "Atlases", "Gameplay"));
    }

    public static class Input {
        public static VirtualButton Talk = new();
    }

    public static class Audio {
        public static EventInstance CurrentAmbienceEventInstance = new();
        public static void SetParameter(EventInstance instance, string param, float value) => instance.Parameters[param] = value;
    }

    public class Follower(EntityID entityID, Action onGainLeader, Action onLoseLeader) : Component {
        public EntityID ParentEntityID = entityID;
        public Leader Leader;
        public Action OnGainLeader = onGainLeader, OnLoseLeader = onLoseLeader;
        public bool HasLeader => Leader != null;
    }

    public class Leader : Component {
        public List<Follower> Followers = new();
        public bool HasFollower<T>() => Followers.Any(follower => follower.Entity is T);

        public void GainFollower(Follower follower) {
            Followers.Add(follower);
            follower.Leader = this;
            follower.OnGainLeader?.Invoke();
        }

        public void LoseFollower(Follower follower) {
            Followers.Remove(follower);
            follower.Leader = null;
            follower.OnLoseLeader?.Invoke();
        }
    }

    public class Player : Entity {
        public Leader Leader = new();

        public Player(Vector2 position) : base(position) {
            Add(Leader);
        }
    }

    public class WindController : Entity {
        public enum Patterns { None, Up, Down, Space }
        private Patterns pattern;
        private Vector2 targetSpeed;

        public WindController(Patterns pattern) {
            SetPattern(pattern);
        }

        public void SetPattern(Patterns pattern) {
            this.pattern = pattern;
            targetSpeed = new Vector2(0, pattern == Patterns.None ? 0 : pattern == Patterns.Down ? 400 : -400);
        }
    }

    /// <summary>
    /// Built from a pattern alone here, while Celeste builds a WindTrigger from entity data and an
    /// offset and reads the pattern from that data.
    /// </summary>
    public class WindTrigger(WindController.Patterns pattern) : Entity {
        public void OnEnter(Player player) => On.Celeste.WindTrigger.Run((_, _) => {
            WindController windController = Scene.Entities.FindFirst<WindController>();
            if (windController == null)
                Scene.Add(new WindController(pattern));
            else
                windController.SetPattern(pattern);
        }, this, player);
    }
}

namespace On.Celeste {
    public static class WindTrigger {
        public delegate void orig_OnEnter(global::Celeste.WindTrigger self, global::Celeste.Player player);
        public delegate void hook_OnEnter(orig_OnEnter orig, global::Celeste.WindTrigger self, global::Celeste.Player player);
        public static event hook_OnEnter OnEnter;

        internal static void Run(orig_OnEnter orig, global::Celeste.WindTrigger self, global::Celeste.Player player) {
            foreach (hook_OnEnter hook in OnEnter?.GetInvocationList() ?? []) {
                orig_OnEnter inner = orig;
                orig = (trigger, entering) => hook(inner, trigger, entering);
            }
            orig(self, player);
        }
    }
}

namespace FMOD.Studio {
    public class EventInstance {
        public Dictionary<string, float> Parameters = new();
    }
}
