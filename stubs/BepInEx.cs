// Replacement for the BepInEx plugin loader: the plugin attribute and base class, and a chainloader that
// loads each DLL in a plugins folder, creates every plugin in it and enables it as Unity would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }

        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = Version;
        }
    }

    public abstract class BaseUnityPlugin
    {
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        public static readonly List<BaseUnityPlugin> Plugins = new();

        public static List<BaseUnityPlugin> LoadPlugins(string pluginsFolder)
        {
            var loaded = new List<BaseUnityPlugin>();
            foreach (string dll in Directory.GetFiles(pluginsFolder, "*.dll"))
            {
                var types = Assembly.LoadFrom(dll).GetTypes()
                    .Where(t => t.IsSubclassOf(typeof(BaseUnityPlugin)) && !t.IsAbstract && t.GetCustomAttribute<BepInPlugin>() != null);
                foreach (var type in types)
                {
                    var plugin = (BaseUnityPlugin)Activator.CreateInstance(type, true);
                    // Unity calls OnEnable by name when the component is enabled, whatever its access.
                    type.GetMethod("OnEnable", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(plugin, null);
                    loaded.Add(plugin);
                }
            }
            Plugins.AddRange(loaded);
            return loaded;
        }
    }
}
