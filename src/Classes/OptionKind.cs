namespace TownOfImpostors.Classes
{
    /// <summary>
    /// Kind of option row, which decides how GameOptionsPatches builds it in the menu.
    /// </summary>
    public enum OptionKind
    {
        TOGGLE,
        NUMBER,
        TIMER,
        PERCENTAGE,
    }
}
