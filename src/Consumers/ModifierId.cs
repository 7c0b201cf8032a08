namespace TownOfImpostors.Consumers
{
    /// <summary>
    /// Modifier id. Lovers is the only modifier and must be 0, the key read as m_Modifiers[0].
    /// </summary>
    public enum ModifierId
    {
        Lover = 0,
    }
}
