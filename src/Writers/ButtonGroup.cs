namespace TownOfImpostors.Writers
{
    /// <summary>
    /// Screen group a button is laid out in. Generic has no group and keeps its own offset.
    /// </summary>
    public enum ButtonGroup
    {
        Generic,
        Impostor,
        Doctor,
        Agent,
        Arsonist,
        Trickster,
    }
}
