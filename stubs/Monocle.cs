// Stands in for Monocle, Celeste's engine: entities with components, scenes that update them, sprites, the atlas and buttons.
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Monocle {
    public static class Engine {
        public static Scene Scene;
    }

    public class Component {
        public Entity Entity;
    }

    public class Entity(Vector2 position = default) {
        public Vector2 Position = position;
        public int Tag, Depth;
        public bool Collidable;
        public Scene Scene;
        private readonly List<Component> components = new();

        public void Add(Component component) {
            components.Add(component);
            component.Entity = this;
        }

        public T Get<T>() where T : Component => components.OfType<T>().FirstOrDefault();
        public virtual void Awake(Scene scene) { }
        public virtual void Update() { }

        public void RemoveSelf() {
            Scene?.Entities.Remove(this);
            Scene = null;
        }
    }

    public class EntityList : List<Entity> {
        public T FindFirst<T>() where T : Entity => this.OfType<T>().FirstOrDefault();
        public T GetEntity<T>() where T : Entity => FindFirst<T>();
    }

    public class Scene {
        public readonly EntityList Entities = new();
        public EntityList Tracker => Entities;

        /// <summary>
        /// Adds the entity and calls Awake at once, unlike Monocle, which queues additions and
        /// awakes them when the scene next updates its lists.
        /// </summary>
        public void Add(Entity entity) {
            Entities.Add(entity);
            entity.Scene = this;
            entity.Awake(this);
        }

        public void Update() {
            foreach (Entity entity in Entities.ToArray()) {
                if (entity.Scene == this)
                    entity.Update();
            }
        }
    }

    public class MTexture {
    }

    public class Atlas(string folder) {
        public MTexture this[string path] => File.Exists(Path.Combine(folder, path + ".png")) ? new MTexture() : throw new FileNotFoundException(path);
    }

    public class Sprite : Component {
        public Vector2? Justify;
        public string CurrentAnimationID;
        private readonly Dictionary<string, MTexture[]> animations = new();

        /// <summary>
        /// Atlas and path are ignored here, while Monocle's Sprite keeps them to find its frames.
        /// </summary>
        public Sprite(Atlas atlas, string path) { }

        public void AddLoop(string id, float delay, params MTexture[] frames) => animations[id] = frames;

        public void Play(string id) {
            CurrentAnimationID = animations.ContainsKey(id) ? id : throw new ArgumentException(id);
        }
    }

    public class VirtualButton {
        public bool Pressed;
    }
}
