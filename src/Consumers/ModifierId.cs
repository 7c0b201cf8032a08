namespace TownOfImpostors.Consumers
{
    /// <summary>
    /// Modifier id, the key of RoleRegistry.m_Modifiers. Lovers is the only modifier.
    /// </summary>
    public enum ModifierId
    {
        Lover = 0,
    }
}
