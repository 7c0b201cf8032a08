/*
 * Adjusts the game's intro sequence for this mod's roles through a Harmony prefix and postfix on
 * MoveNext of IntroCutscene.MDIMNFHLFBN, so both run around every step that MoveNext takes. The
 * prefix cuts yourTeam down to the local player alone when that player is a Jester or an Arsonist.
 * The postfix finds the local player's entry in RoleRegistry.roles and writes its name, color and
 * intro text onto the cutscene through __4__this. When the Lovers option is on, it then adds a
 * partner icon and a line naming each other lover.
 */
using System.Linq;
using Hazel;
using UnityEngine;

using TownOfImpostors.Classes;
using TownOfImpostors.Composer;
using TownOfImpostors.Consumers;

using TownOfImpostors.Exporters;
using TownOfImpostors.Writers;

using TownOfImpostors.Roles;
using TownOfImpostors.Models;
using TownOfImpostors.Shared;

using TownOfImpostors.Structs;

namespace TownOfImpostors.Tasks
{
    public static class IntroCutscenePatches
    {
        [HarmonyLib.HarmonyPatch(typeof(IntroCutscene.MDIMNFHLFBN), "MoveNext")]
        public static class IntroCutsceneCoBeginMoveNextPatch
        {
            // ReSharper disable once InconsistentNaming
            public static void Prefix(IntroCutscene.MDIMNFHLFBN __instance)
            {
                // Because this prefix runs on every MoveNext step, the team list is reset each
                // time, and a player who matches both checks still ends with the same one-entry
                // list.
                if (RoleRegistry.IsJester(PlayerControl.LocalPlayer.PlayerId))
                {
                    __instance.yourTeam.Clear();
                    __instance.yourTeam.Add(PlayerControl.LocalPlayer);
                }
                if (RoleRegistry.IsArsonist(PlayerControl.LocalPlayer.PlayerId))
                {
                    __instance.yourTeam.Clear();
                    __instance.yourTeam.Add(PlayerControl.LocalPlayer);
                }
            }

            // ReSharper disable once InconsistentNaming
            public static void Postfix(IntroCutscene.MDIMNFHLFBN __instance)
            {
                // Uses the first candidate whose m_PlayerIds holds the local player, in the
                // order of the dictionary's keys.
                var candidateList = RoleRegistry.roles.Keys.ToList();
                // TryGetValue overwrites candidate on every pass, so after a loop with no match it
                // still holds the last entry tried; roleFound, not a null check, is what tells
                // whether a match was found.
                RoleRegistry.RoleEntry candidate = null;
                var roleFound = false;
                for (var candidateIdx = 0; candidateIdx < candidateList.Count; candidateIdx++)
                {
                    if (RoleRegistry.roles.TryGetValue(candidateList[candidateIdx],
                        out candidate) && candidate.m_PlayerIds.Contains(PlayerControl.LocalPlayer.PlayerId))
                    {
                        roleFound = true;
                        break;
                    }
                }

                if (roleFound)
                {
                    __instance.__4__this.Title.Text = candidate.m_Info._Name;
                    __instance.__4__this.Title.Color = candidate.m_Info.color;
                    __instance.__4__this.BackgroundBar.material.SetColor("_Color",
                        candidate.m_Info.color);
                    __instance.__4__this.ImpostorText.Text = candidate.m_Info.introText;
                    PlayerControl.LocalPlayer.nameText.Color = candidate.m_Info.color;
                }

                if (OptionTables.GetBoolFromReference(CustomOptionId.LoversModifier) &&
                    RoleRegistry.LoversExist() && RoleRegistry.IsLover(PlayerControl.LocalPlayer.PlayerId))
                {
                    // Every lover id other than the local player's gets an icon and a line, so
                    // with two ids in the list exactly one partner line is written.
                    for (var i = 0; i < RoleRegistry.m_Modifiers[ModifierId.Lover].playerIds.Count; i++)
                    {
                        var otherLover = Helpers.GetPlayerById(RoleRegistry.m_Modifiers[ModifierId.Lover].playerIds[i]);
                        if (RoleRegistry.m_Modifiers[ModifierId.Lover]
                            .playerIds[i] == PlayerControl.LocalPlayer.PlayerId) continue;
                        
                        // The text object is switched on, enabled and set to opaque white so that
                        // the lover line below is shown.
                        __instance.__4__this.ImpostorText.gameObject.SetActive(true);
                        __instance.__4__this.ImpostorText.Color = new Color(1f, 1f, 1f, 1f);
                        __instance.__4__this.ImpostorText.enabled = true;

                        Properties.LoverPair.CreateLoverIcon(otherLover);
                        // With no special role, the intro text is replaced by the lover line;
                        // otherwise the line is appended after the role's intro text set above.
                        // The m_HexColor tag colors the leading words, and [FFFFFFFF] turns the
                        // partner's name white.
                        if (RoleRegistry.HasNoSpecialRole(PlayerControl.LocalPlayer.PlayerId))
                            __instance.__4__this.ImpostorText.Text =
                                $"\n[{RoleRegistry.m_Modifiers[ModifierId.Lover].m_HexColor}]你的相恋对象是[FFFFFFFF] " +
                                Helpers.GetPlayerById(RoleRegistry.m_Modifiers[ModifierId.Lover]
                                    .playerIds[i]).name;
                        else
                            __instance.__4__this.ImpostorText.Text +=
                                $"\n[{RoleRegistry.m_Modifiers[ModifierId.Lover].m_HexColor}]你的相恋对象是[FFFFFFFF] " +
                                Helpers.GetPlayerById(RoleRegistry.m_Modifiers[ModifierId.Lover]
                                    .playerIds[i]).name;
                    }
                }
            }
        }
    }
}
