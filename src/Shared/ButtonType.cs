/*
 * PlaceDecoy, DestroyDecoy and SwapDecoy each build both Impostor and Trickster buttons; category
 * and group come from the caller, not from this value.
 */
namespace TownOfImpostors.Shared
{
    /// <summary>
    /// Which CustomButton subclass CustomButtonManager.CreateCustomButton builds.
    /// </summary>
    public enum ButtonType
    {
        Disguise,
        Unveil,
        DisposeBody,
        DragBody,
        DropBody,
        RevivePlayer,
        SampleDna,
        AdminMap,
        Cameras,
        DoorLogs,
        Vitals,
        Douse,
        Ignite,
        PlaceDecoy,
        DestroyDecoy,
        SwapDecoy,
    }
}
