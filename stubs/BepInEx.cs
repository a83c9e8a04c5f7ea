// Stand-in for BepInEx, the plug-in loader: plug-in metadata, its logger, and its config file
// BepInEx/config/<GUID>.cfg under the working folder.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID { get; }
        public string Name { get; }

        /// <summary>
        /// Version is dropped here; BepInEx keeps it as the Version property.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class BepInProcess : Attribute
    {
        public BepInProcess(string ProcessName)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public enum DependencyFlags { HardDependency = 1, SoftDependency = 2 }

        public BepInDependency(string DependencyGUID, DependencyFlags Flags = DependencyFlags.HardDependency)
        {
        }
    }

    public class PluginInfo
    {
        public BepInPlugin Metadata { get; internal set; }
    }

    public abstract class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
        public PluginInfo Info { get; }
        public ConfigFile Config { get; }
        protected ManualLogSource Logger { get; }

        protected BaseUnityPlugin()
        {
            BepInPlugin metadata = GetType().GetCustomAttribute<BepInPlugin>();
            Info = new PluginInfo { Metadata = metadata };
            Config = new ConfigFile(Path.Combine("BepInEx", "config", metadata.GUID + ".cfg"));
            Logger = new ManualLogSource(metadata.Name);
        }
    }
}

namespace BepInEx.Configuration
{
    public class ConfigEntry<T>
    {
        /// <summary>
        /// A plain property; in BepInEx, setting Value raises SettingChanged and can save the file.
        /// </summary>
        public T Value { get; set; }
    }

    public class ConfigFile
    {
        readonly string path;

        public ConfigFile(string configPath)
        {
            path = configPath;
        }

        // The value found under [section] as "key = value", else the default, which is then written there.
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            string current = null;
            foreach (string line in File.Exists(path) ? File.ReadAllLines(path) : new string[0])
            {
                string[] pair = line.Split('=', 2);
                if (line.StartsWith("["))
                    current = line.Trim().Trim('[', ']');
                else if (current == section && pair.Length == 2 && pair[0].Trim() == key)
                    return new ConfigEntry<T> { Value = (T)Convert.ChangeType(pair[1].Trim(), typeof(T), CultureInfo.InvariantCulture) };
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.AppendAllText(path, $"[{section}]\n## {description}\n{key} = {defaultValue}\n\n");
            return new ConfigEntry<T> { Value = defaultValue };
        }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        readonly string sourceName;

        public ManualLogSource(string sourceName)
        {
            this.sourceName = sourceName;
        }

        public void LogMessage(object data) => Console.WriteLine($"[Message:{sourceName}] {data}");
    }
}
