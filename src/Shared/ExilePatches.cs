/*
 * Harmony patches that settle the jester outcome of an exile on this client. The
 * ExileController.Begin postfix sets JesterRole.jesterWon when
 * ExileController.Instance.KLHCDCKJHKC maps to a jester id. That flag is the only state it shares
 * with the Object.Destroy prefix, which acts only once Begin has set it and the exile controller's
 * own gameObject is being destroyed. The TranslationController.GetString postfix rewrites selected
 * strings while an exile is on screen and CustomRoleOnEject is on.
 */
using System.Linq;
using HarmonyLib;
using TownOfImpostors.Classes;
using TownOfImpostors.Composer;
using TownOfImpostors.Exporters;
using TownOfImpostors.Properties;
using TownOfImpostors.Writers;
using DeathReason = KAPJFCMEBJE;

namespace TownOfImpostors.Shared
{
    public static class ExilePatches
    {
        [HarmonyPatch(typeof(ExileController), nameof(ExileController.Begin))]
        public static class ExileControllerBeginPatch
        {
            public static void Postfix()
            {
                // The null-conditional checks leave jesterWon untouched when there is no exile
                // controller or no KLHCDCKJHKC value.
                if (ExileController.Instance?.KLHCDCKJHKC != null && ExileController.Instance.KLHCDCKJHKC.GetPlayerId().IsJester())
                    JesterRole.jesterWon = true;
            }
        }

        [HarmonyPatch(typeof(UnityEngine.Object), nameof(UnityEngine.Object.Destroy), new[] { typeof(UnityEngine.Object) })]
        public static class ObjectDestroyPatch
        {
            // As a prefix it runs before Destroy, while ExileController.Instance still equals the
            // object being destroyed; calls for any other object fall through.
            public static void Prefix(UnityEngine.Object obj)
            {
                //Fix jester losing his role when exiled
                if (ExileController.Instance != null && obj == ExileController.Instance?.gameObject && JesterRole.jesterWon)
                {
                    // Each non-null player is rewritten: jesters end alive and marked impostor,
                    // and every other player is killed with DeathReason.Exile, marked dead and
                    // marked not impostor.
                    for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
                        if (PlayerControl.AllPlayerControls[i] != null)
                            if (PlayerControl.AllPlayerControls[i].PlayerId.IsJester())
                            {
                                PlayerControl.AllPlayerControls[i].Revive();
                                PlayerControl.AllPlayerControls[i].SetDead(false);
                                PlayerControl.AllPlayerControls[i].SetImpostor(true);
                            }
                            else
                            {
                                PlayerControl.AllPlayerControls[i].RemoveInfected();
                                PlayerControl.AllPlayerControls[i].Die(DeathReason.Exile);
                                PlayerControl.AllPlayerControls[i].SetDead(true);
                                PlayerControl.AllPlayerControls[i].SetImpostor(false);
                            }
                }
            }
        }

        [HarmonyPatch(typeof(TranslationController), nameof(TranslationController.GetString), typeof(StringNames), typeof(UnhollowerBaseLib.Il2CppReferenceArray<Il2CppSystem.Object>))]
        public static class TranslationControllerGetStringPatch
        {
            public static void Postfix(ref string __result, [HarmonyArgument(0)] StringNames stringName)
            {
                // Strings pass through unchanged unless the option is on and an exile controller
                // with a KLHCDCKJHKC value exists.
                if (OptionTables.GetBoolFromReference(CustomOptionId.CustomRoleOnEject))
                    if (ExileController.Instance != null && ExileController.Instance?.KLHCDCKJHKC != null)
                        switch (stringName)
                        {
                            case StringNames.ImpostorsRemainP:
                            case StringNames.ImpostorsRemainS:
                                // Every role entry whose m_PlayerIds holds the id overwrites
                                // __result, so the last match in key order wins; e.g. name "P1"
                                // with m_EjectText " was X" gives "P1 was X". With no match the
                                // game's text stays.
                                var keys = RoleRegistry.roles.Keys.ToList();
                                for (int i = 0; i < keys.Count; i++)
                                {
                                    RoleRegistry.RoleEntry roleEntry = null;
                                    if (RoleRegistry.roles.TryGetValue(keys[i], out roleEntry) && roleEntry.m_PlayerIds.Contains(ExileController.Instance.KLHCDCKJHKC.GetPlayerId()))
                                    {
                                        __result = ExileController.Instance.KLHCDCKJHKC.GetPlayerName() + roleEntry.m_Info.m_EjectText;
                                    }
                                }
                                break;
                            case StringNames.TasksRemainingPlayer:
                            case StringNames.TaskCompletePlayer:
                                // For a jester both task-count strings become empty.
                                if (ExileController.Instance.KLHCDCKJHKC.GetPlayerId().IsJester())
                                    __result = "";
                                break;
                        }
            }
        }
    }
}
