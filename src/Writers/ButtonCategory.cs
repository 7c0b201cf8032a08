namespace TownOfImpostors.Writers
{
    /// <summary>
    /// Button category, which decides who sees a button in CustomButton.ButtonEnabled.
    /// </summary>
    public enum ButtonCategory
    {
        Everyone,
        NonImpostors,
        Impostors,
        Doctors,
        Agents,
        Arsonists,
        Tricksters,
    }
}
