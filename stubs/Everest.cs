// Stands in for Everest, the mod loader: the module base classes and the CustomEntity attribute.
using System;

namespace Celeste.Mod {
    public abstract class EverestModule {
        public EverestModuleSettings _Settings;
        public EverestModuleSession _Session;

        public virtual Type SettingsType => null;
        public virtual Type SessionType => null;

        public abstract void Load();
        public abstract void Unload();
    }

    public class EverestModuleSettings {
    }

    public class EverestModuleSession {
    }
}

namespace Celeste.Mod.Entities {
    public class CustomEntityAttribute(params string[] ids) : Attribute {
        public string[] IDs = ids;
    }
}
