// Stand-in for BepInEx, the host that loads the plug-in: the plug-in attribute, the IL2CPP
// plug-in base class with its log, configuration entries and the log source.
using System;
using System.Collections.Generic;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version) { this.GUID = GUID; this.Name = Name; this.Version = Version; }
        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }
    }
}

namespace BepInEx.Logging
{
    public enum LogLevel { None = 0, Fatal = 1, Error = 2, Warning = 4, Message = 8, Info = 16, Debug = 32 }

    public class ManualLogSource
    {
        public ManualLogSource(string sourceName) { SourceName = sourceName; }
        public string SourceName { get; }

        // Every line logged, in order; the host's console shows the same.
        public List<string> Lines { get; } = new List<string>();

        public void Log(LogLevel level, object data)
        {
            Lines.Add($"[{level}:{SourceName}] {data}");
        }
        public void LogMessage(object data) => Log(LogLevel.Message, data);
        public void LogError(object data) => Log(LogLevel.Error, data);
    }
}

namespace BepInEx.Configuration
{
    public class ConfigEntry<T>
    {
    }
}

namespace BepInEx.IL2CPP
{
    public abstract class BasePlugin
    {
        protected BasePlugin()
        {
            var info = (BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin));
            Log = new Logging.ManualLogSource(info?.Name ?? GetType().Name);
        }
        public Logging.ManualLogSource Log { get; }
        public abstract void Load();
    }
}
