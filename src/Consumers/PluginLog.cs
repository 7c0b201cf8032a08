namespace TownOfImpostors.Consumers
{
    public static class PluginLog
    {
        /// <summary>
        /// The plug-in's logger, set first thing in TownOfImpostorsPlugin.Load.
        /// </summary>
        public static BepInEx.Logging.ManualLogSource logger;
    }
}
