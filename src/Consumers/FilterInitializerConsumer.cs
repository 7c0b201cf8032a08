namespace TownOfImpostors.Consumers
{
    public static class FilterInitializerConsumer
    {
        /// <summary>
        /// The plug-in's logger, set first thing in ClientInitializer.Load.
        /// </summary>
        public static BepInEx.Logging.ManualLogSource descriptorInitializer;
    }
}
