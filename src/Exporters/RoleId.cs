namespace TownOfImpostors.Exporters
{
    /// <summary>
    /// Role id. Crewmate is what GetRole returns for a player in no role list, so it must stay
    /// apart from the nine role keys.
    /// </summary>
    public enum RoleId
    {
        Crewmate = 0,
        Sheriff = 2,
        Doctor = 3,
        Jester = 4,
        Agent = 5,
        Detective = 6,
        Plumber = 7,
        Arsonist = 8,
        Informant = 9,
        Trickster = 10,
    }
}
