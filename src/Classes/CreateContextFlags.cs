namespace TownOfImpostors.Classes
{
    /// <summary>
    /// Kind of option row. WorkerClass names the kinds IL, OUT, input_ and mp4x100, the menu code
    /// in RoleInitializer names them TOGGLE, TIMER, PERCENTAGE and NUMBER.
    /// </summary>
    public enum CreateContextFlags
    {
        TOGGLE,
        NUMBER,
        TIMER,
        PERCENTAGE,

        IL = TOGGLE,
        OUT = TIMER,
        input_ = PERCENTAGE,
        mp4x100 = NUMBER,
    }
}
