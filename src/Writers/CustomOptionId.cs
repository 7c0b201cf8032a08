/*
 * Numeric ids for the custom options, grouped in blocks with an explicit start value per role or
 * group. Each member without a value is one more than the member before it, and every block ends
 * below the next block's start, so no two members share a value.
 */
namespace TownOfImpostors.Writers
{
    public enum CustomOptionId
    {
        /// <summary>
        /// The default cooldown option of CustomButton, used until the constructor sets another.
        /// </summary>
        ZeroCooldown = 5000,
        CustomRoleOnEject = 5200,
        SameRolesKnowEachOther = 5201,
        CommsSabotageAnonymous = 5202,
        GhostsUseCrewmateVision = 5203,
        ImpostorsCanKillEachOther = 5204,
        GameContinuesWithArsonist = 5205,
        DisableBodyReporting = 5206,
        LoversModifierChance = 5225,
        LoversModifier = 5226,
        LoversDieTogether = 5227,
        /// <summary>
        /// Sheriff block 5001 to 5007: it sits below the Doctor block's 5050 even though it is
        /// listed after the general options.
        /// </summary>
        SheriffCount = 5001,
        SheriffKillCooldown,
        ShowSheriff,
        SheriffCanKillNonImpostors,
        CanKillJester,
        CanKillArsonist,
        SheriffChance,
        /// <summary>
        /// Doctor block 5050 to 5057, ending with CooldownOnFailedRevive.
        /// </summary>
        DoctorCount = 5050,
        DoctorReviveCooldown,
        DoctorDragAndDrop,
        MedbayReviveOnly,
        DoctorChance,
        LoseRoleOnRevive,
        DoctorReviveTime,
        CooldownOnFailedRevive,
        DisguiseAbility = 5100,
        DisguiseCooldown,
        DisguiseDuration,
        DisposeBodyAbility,
        DisposeBodyCooldown,
        DragAndDropAbility,
        ImpostorComms,
        CanVentWithBody,
        /// <summary>
        /// Counting on from DisguiseAbility 5100, this is 5108; CreateDecoyButton reads it.
        /// </summary>
        DecoyAbility,
        DecoyCooldown,
        DecoyDuration,
        DecoySwapAbility,
        DecoySwapCooldown,
        JesterToggle = 5150,
        JesterCanFixSabotages,
        JesterChance,
        JesterWinsFromSheriffKill,
        AgentCount = 5250,
        AgentTechCooldown,
        AgentAdminMapUseToggle,
        AgentCameraUseToggle,
        AgentDoorLogsUseToggle,
        /// <summary>
        /// This is 5255 and AgentShareCooldown is 5257; VitalsButton reads both.
        /// </summary>
        AgentVitalsUseToggle,
        AgentChance,
        AgentShareCooldown,
        DetectiveCount = 5300,
        FootprintDuration,
        AnonymousFootprints,
        ExtraInformationOnReport,
        DetectiveChance,
        KillersLeaveBloodyPrints,
        BloodyPrintsDuration,
        DisguisedFootprints,
        PlumberCount = 5350,
        PlumberChance,
        ArsonistToggle = 5400,
        ArsonistDouseTime,
        ArsonistCanFixSabotages,
        ArsonistChance,
        ArsonistMustRefuel,
        ArsonistDouseCount,
        InformantCount = 5450,
        ImpostorNotified,
        TasksLeftWhenImpostorsNotified,
        ShowInformantArrows,
        SeeCrewmatesAfterTasks,
        SeeJesterAfterTasks,
        SeeArsonistAfterTasks,
        HighlightNamesInMeetings,
        InformantChance,
        TricksterChance = 5500,
        TricksterCount,
        TricksterDecoyCooldown,
        TricksterDecoyDuration,
        TricksterSwapAbility,
        TricksterSwapCooldown,
        /// <summary>
        /// Value 6000 is above every block.
        /// </summary>
        CUSTOM = 6000,
    }
}
