// Stands in for MonoMod.Utils: DynamicData's field access by name and ModInterop's export registry.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace MonoMod.Utils {
    public class DynamicData(object target) {
        public static DynamicData For(object target) => new(target);
        public T Get<T>(string name) => (T) Field(name).GetValue(target);
        public void Set(string name, object value) => Field(name).SetValue(target, value);

        /// <summary>
        /// Only instance fields are looked up, so a missing name gives a null FieldInfo and Get or
        /// Set throws; MonoMod's DynamicData also reaches properties.
        /// </summary>
        private FieldInfo Field(string name) => target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
    }
}

namespace MonoMod.ModInterop {
    public class ModExportNameAttribute(string name) : Attribute {
        public string Name = name;
    }

    public class ModImportNameAttribute(string name) : Attribute {
        public string Name = name;
    }

    public static class ModInteropManager {
        private static readonly Dictionary<string, MethodInfo> exports = new();

        public static void ModInterop(this Type type) {
            string exportName = type.GetCustomAttribute<ModExportNameAttribute>()?.Name;
            foreach (MethodInfo method in exportName == null ? [] : type.GetMethods(BindingFlags.Public | BindingFlags.Static))
                exports[exportName + "." + method.Name] = method;
            string importName = type.GetCustomAttribute<ModImportNameAttribute>()?.Name;
            foreach (FieldInfo field in importName == null ? [] : type.GetFields(BindingFlags.Public | BindingFlags.Static)) {
                if (exports.TryGetValue(importName + "." + field.Name, out MethodInfo method))
                    field.SetValue(null, method.CreateDelegate(field.FieldType));
            }
        }
    }
}
