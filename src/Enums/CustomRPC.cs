namespace TownOfImpostors.Enums
{
    /// <summary>
    /// Call ids of the add-on's RPCs, matching the cases in PlayerControlPatches.PlayerControlHandleRpcPatch. 144 is
    /// not used.
    /// </summary>
    public enum CustomRPC : byte
    {
        DragBody = 140,
        DropBody,
        RevivePlayer,
        SetRoles,
        SyncSettings = 145,
        SheriffKill,
        ActivateDisguise,
        DeactivateDisguise,
        ClearAllDisguises,
        DisposeBody,
        DropAllBodies,
        ArsonistIgnite,
        ImpostorFriendlyFire,
        CreateDecoy,
        DestroyDecoy,
        MurderDecoy,
        SwapDecoy,
    }
}
