// Stand-in for the mod loader (BepInEx), which can't be had here: the plug-in attributes,
// BaseUnityPlugin with its Logger and Config, the settings file (read, bound, written back) and
// the console log source.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BepInPlugin : Attribute
    {
        public BepInPlugin(string guid, string name, string version)
        {
            GUID = guid;
            Name = name;
            Version = version;
        }

        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class BepInDependency : Attribute
    {
        public enum DependencyFlags { HardDependency = 1, SoftDependency = 2 }

        /// <summary>
        /// This stub ignores both arguments, while BepInEx stores the dependency's GUID and flags
        /// on the attribute for the loader to check.
        /// </summary>
        public BepInDependency(string guid, DependencyFlags flags = DependencyFlags.HardDependency) { }
    }

    /// <summary>
    /// ConfigPath has a public setter in this stub; in BepInEx the loader sets it and plug-ins can
    /// only read it.
    /// </summary>
    public static class Paths
    {
        // Under the working folder; the tests point it elsewhere.
        public static string ConfigPath { get; set; } = Path.Combine("BepInEx", "config");
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            BepInPlugin info = GetType().GetCustomAttribute<BepInPlugin>();
            Logger = new ManualLogSource(info.Name);
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, info.GUID + ".cfg"));
        }

        protected ManualLogSource Logger { get; }
        public ConfigFile Config { get; }
    }
}

namespace BepInEx.Logging
{
    public sealed class ManualLogSource
    {
        public ManualLogSource(string sourceName) => SourceName = sourceName;

        public string SourceName { get; }
        public void LogInfo(object data) => Log("Info", data);
        public void LogWarning(object data) => Log("Warning", data);
        public void LogError(object data) => Log("Error", data);
        private void Log(string level, object data) => Console.WriteLine($"[{level,-7}:{SourceName}] {data}");
    }
}

namespace BepInEx.Configuration
{
    public abstract class AcceptableValueBase
    {
        internal abstract object Clamp(object value);
        internal abstract string Describe();
    }

    public sealed class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
    {
        /// <summary>
        /// This stub does not check that the minimum lies below the maximum, unlike BepInEx, which
        /// throws an ArgumentException when it does not.
        /// </summary>
        public AcceptableValueRange(T minValue, T maxValue)
        {
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public T MinValue { get; }
        public T MaxValue { get; }
        internal override object Clamp(object value) => MinValue.CompareTo(value) > 0 ? MinValue : MaxValue.CompareTo(value) < 0 ? MaxValue : value;
        internal override string Describe() => $"# Acceptable value range: From {MinValue} to {MaxValue}";
    }

    public sealed class ConfigDescription
    {
        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null)
        {
            Description = description;
            AcceptableValues = acceptableValues;
        }

        public string Description { get; }
        public AcceptableValueBase AcceptableValues { get; }
    }

    public abstract class ConfigEntryBase
    {
        internal string section, key, defaultText;
        internal ConfigDescription description;
        internal TypeConverter converter;
        internal abstract object BoxedValue { get; }
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        private T value;

        public T Value
        {
            get => value;
            set => this.value = description.AcceptableValues == null ? value : (T)description.AcceptableValues.Clamp(value);
        }

        internal override object BoxedValue => Value;
    }

    public sealed class ConfigFile
    {
        private readonly string path;
        private readonly Dictionary<string, string> written = new();
        private readonly List<ConfigEntryBase> entries = new();

        // Reads the values the user wrote, as "[Section]" and "Key = Value" lines.
        public ConfigFile(string path)
        {
            this.path = path;
            string section = "";
            foreach (string raw in File.Exists(path) ? File.ReadAllLines(path) : Array.Empty<string>())
            {
                string line = raw.Trim();
                int eq = line.IndexOf('=');
                if (line.StartsWith('[') && line.EndsWith(']')) section = line[1..^1];
                else if (!line.StartsWith('#') && eq > 0) written[section + "." + line[..eq].Trim()] = line[(eq + 1)..].Trim();
            }
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) =>
            Bind(section, key, defaultValue, new ConfigDescription(description));

        // A value written in the file is used when it reads as T; the file is then written anew
        // with every setting bound so far.
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription description)
        {
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(T));
            // Binding the same section and key twice makes a second entry here, and Save writes
            // both; BepInEx instead returns the entry already bound.
            var entry = new ConfigEntry<T> { section = section, key = key, description = description, converter = converter };
            entry.defaultText = converter.ConvertToInvariantString(defaultValue);
            entry.Value = defaultValue;
            if (written.TryGetValue(section + "." + key, out string text))
            {
                try
                {
                    entry.Value = (T)converter.ConvertFromInvariantString(text);
                }
                catch (Exception)
                {
                    Console.WriteLine($"[Warning:BepInEx] {section}.{key}: '{text}' is not a {typeof(T).Name}; the default is used.");
                }
            }
            entries.Add(entry);
            Save();
            return entry;
        }

        private void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            using var w = new StreamWriter(path);
            foreach (IGrouping<string, ConfigEntryBase> section in entries.GroupBy(e => e.section))
            {
                w.WriteLine($"[{section.Key}]");
                foreach (ConfigEntryBase e in section)
                {
                    w.WriteLine();
                    w.WriteLine($"## {e.description.Description}");
                    w.WriteLine($"# Setting type: {e.BoxedValue.GetType().Name}");
                    w.WriteLine($"# Default value: {e.defaultText}");
                    if (e.description.AcceptableValues != null) w.WriteLine(e.description.AcceptableValues.Describe());
                    w.WriteLine($"{e.key} = {e.converter.ConvertToInvariantString(e.BoxedValue)}");
                }
                w.WriteLine();
            }
        }
    }
}
