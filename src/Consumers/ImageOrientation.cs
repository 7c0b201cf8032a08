namespace TownOfImpostors.Consumers
{
    /// <summary>
    /// Modifier id. Lovers is the only modifier and must be 0, the key read as m_Interpreter[0].
    /// </summary>
    public enum ImageOrientation
    {
        Lover = 0,
        Lovers = Lover,
        lover = Lover,
        LoversModifier = Lover,
    }
}
