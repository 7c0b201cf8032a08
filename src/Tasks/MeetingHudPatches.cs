/*
 * Adds role tags, colors and lover hearts to the meeting screen through Harmony patches on
 * MeetingHud. CoIntro clears decoys and disguises and calls ArsonistRole.ShowDeadPlayers before
 * the meeting intro, while Start and Close set inMeeting and reset m_LoverHeartsAdded around each
 * meeting. On every Update, the postfix empties the shared highlightedVoteAreas list and refills
 * it from the local player's role knowledge and from the Informant rules. It then adds lover
 * hearts once and writes each collected role color and tag onto its vote area. Vote areas are tied
 * to players by comparing their displayed name text.
 */
using System.Collections.Generic;
using HarmonyLib;
using System.Linq;
using TownOfImpostors.Properties;
using TownOfImpostors.Classes;
using TownOfImpostors.Roles;
using Hazel;
using static TownOfImpostors.Composer.PlayerControlExtensions;
using static TownOfImpostors.Writers.CustomOptionId;
using TownOfImpostors.Consumers;
using TownOfImpostors.Models;
using TownOfImpostors.Exporters;
using static TownOfImpostors.Exporters.RoleId;

namespace TownOfImpostors.Tasks
{
    public static class MeetingHudPatches
    {
        /// <summary>
        /// True from the Start prefix until the Close postfix.
        /// </summary>
        public static bool inMeeting = false;
        /// <summary>
        /// Cleared at both Start and Close, so once AddLoverHearts succeeds the hearts are not
        /// added again in the same meeting.
        /// </summary>
        public static bool m_LoverHeartsAdded = false;

        /// <summary>
        /// Built up each frame by the collectors and read by UpdatePlayerVoteAreas; the same vote
        /// area can appear more than once and is then tagged once per entry.
        /// </summary>
        private static List<VoteAreaHighlight> highlightedVoteAreas = new List<VoteAreaHighlight>();

        /// <summary>
        /// Pairs a vote area with the role whose color and name are written onto it.
        /// </summary>
        public class VoteAreaHighlight
        {
            public PlayerVoteArea voteArea;
            public RoleRegistry.RoleInfo _RoleInfo;
        }

        [HarmonyPatch(typeof(MeetingHud), nameof(MeetingHud.CoIntro))]
        public static class MeetingHudCoIntroPatch
        {
            public static void Prefix()
            {
                DecoyManager.DestroyAllDecoys();
                DisguiseState.ClearAllDisguises();
                ArsonistRole.ShowDeadPlayers();
            }
        }

        [HarmonyPatch(typeof(MeetingHud), nameof(MeetingHud.Start))]
        public static class MeetingHudStartPatch
        {
            public static void Prefix()
            {
                inMeeting = true;
                m_LoverHeartsAdded = false;
            }
        }

        [HarmonyPatch(typeof(MeetingHud), nameof(MeetingHud.Close))]
        public static class MeetingHudClosePatch
        {
            public static void Postfix()
            {
                inMeeting = false;
                m_LoverHeartsAdded = false;
            }
        }

        [HarmonyPatch(typeof(MeetingHud), nameof(MeetingHud.Update))]
        public static class MeetingHudUpdatePatch
        {
            /// <summary>
            /// This whole method is gated by HighlightNamesInMeetings, including the impostor
            /// notice below. The local informant needs an entry in Shared.InformantReveal._RevealedPlayers.
            /// </summary>
            private static void InformantUpdateMeetingHud (MeetingHud __instance)
            {
                if (OptionTables.GetBoolFromReference(HighlightNamesInMeetings))
                {
                    if (PlayerControl.LocalPlayer != null && RoleRegistry.IsInformant(PlayerControl.LocalPlayer.PlayerId) && Shared.InformantReveal._RevealedPlayers.ContainsKey(PlayerControl.LocalPlayer.PlayerId))
                    {
                        // Matches each entry of DHCOPOOJCLN against every player by exact name
                        // text.
                        for (int i = 0; i < __instance.DHCOPOOJCLN.Count; i++)
                        {
                            for (int o = 0; o < PlayerControl.AllPlayerControls.Count; o++)
                            {
                                if (__instance.DHCOPOOJCLN[i].NameText.Text == PlayerControl.AllPlayerControls[o].nameText.Text && PlayerControl.AllPlayerControls[o] != null)
                                {
                                    // The branches are exclusive and checked in this order, so an
                                    // impostor is tagged as impostor only. A Jester or Arsonist
                                    // whose see-option is off gets no tag at all rather than
                                    // falling through to the crewmate branch.
                                    if (PlayerControl.AllPlayerControls[o].PlayerDataNotNull() && PlayerControl.AllPlayerControls[o].IsImpostor())
                                    {
                                        highlightedVoteAreas.Add(new VoteAreaHighlight() { voteArea = __instance.DHCOPOOJCLN[i], _RoleInfo = RoleRegistry.m_ImpostorInfo });
                                    }
                                    else if (RoleRegistry.IsJester(PlayerControl.AllPlayerControls[o].PlayerId))
                                    {
                                        if (OptionTables.GetBoolFromReference(SeeJesterAfterTasks))
                                        {
                                            highlightedVoteAreas.Add(new VoteAreaHighlight() { voteArea = __instance.DHCOPOOJCLN[i], _RoleInfo = RoleRegistry.roles[Jester].m_Info });
                                        }
                                    }
                                    else if (RoleRegistry.IsArsonist(PlayerControl.AllPlayerControls[o].PlayerId))
                                    {
                                        if (OptionTables.GetBoolFromReference(SeeArsonistAfterTasks))
                                        {
                                            highlightedVoteAreas.Add(new VoteAreaHighlight() { voteArea = __instance.DHCOPOOJCLN[i], _RoleInfo = RoleRegistry.roles[Arsonist].m_Info });
                                        }
                                    }
                                    else if (OptionTables.GetBoolFromReference(SeeCrewmatesAfterTasks))
                                    {
                                        RoleId role = RoleRegistry.GetRole(PlayerControl.AllPlayerControls[o].PlayerId);
                                        // A crewmate with no custom role is never shown to the informant.
                                        if (role != Crewmate)
                                        {
                                            highlightedVoteAreas.Add(new VoteAreaHighlight() { voteArea = __instance.DHCOPOOJCLN[i], _RoleInfo = RoleRegistry.roles[role].m_Info });
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Impostors see informants who have a _RevealedPlayers entry.
                    if (OptionTables.GetBoolFromReference(ImpostorNotified))
                    {
                        if (PlayerControl.LocalPlayer.PlayerDataNotNull() && PlayerControl.LocalPlayer.IsImpostor())
                        {
                            for (int i = 0; i < __instance.DHCOPOOJCLN.Count; i++)
                            {
                                for (int o = 0; o < PlayerControl.AllPlayerControls.Count; o++)
                                {
                                    // An informant is tagged for impostors only once it has an
                                    // entry in _RevealedPlayers, the same condition the local
                                    // informant needs above.
                                    if (PlayerControl.AllPlayerControls[o] != null && RoleRegistry.IsInformant(PlayerControl.AllPlayerControls[o].PlayerId) && Shared.InformantReveal._RevealedPlayers.ContainsKey(PlayerControl.AllPlayerControls[o].PlayerId) && __instance.DHCOPOOJCLN[i].NameText.Text == PlayerControl.AllPlayerControls[o].nameText.Text)
                                    {
                                        highlightedVoteAreas.Add(new VoteAreaHighlight() { voteArea = __instance.DHCOPOOJCLN[i], _RoleInfo = RoleRegistry.roles[Informant].m_Info });
                                    }
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Tags team members for every role the local player holds, and for the Sheriff role
            /// when ShowSheriff is on even if the local player is not a sheriff. A member's area is
            /// tagged if SameRolesKnowEachOther is on, if the member is a sheriff shown by
            /// ShowSheriff, or if the member is the local player. For example, with two sheriffs
            /// and both options off, each sheriff sees only their own tag.
            /// </summary>
            public static void UpdateMeetingHud(MeetingHud __instance)
            {
                List<RoleId> roleKeys = RoleRegistry.roles.Keys.ToList();

                for (int i = 0; i < roleKeys.Count; i++)
                {
                    RoleRegistry.RoleEntry roleEntry = null;
                    if (RoleRegistry.roles.TryGetValue(roleKeys[i], out roleEntry))
                    {
                        if (roleEntry.m_PlayerIds.Contains(PlayerControl.LocalPlayer.PlayerId) || (OptionTables.GetBoolFromReference(ShowSheriff) && roleKeys[i] == Sheriff))
                        {
                            List<PlayerControl> teamMembers = new List<PlayerControl>();
                            // GetPlayerById results go in as returned; null members are skipped at
                            // the name check below.
                            for (int j = 0; j < roleEntry.m_PlayerIds.Count; j++) teamMembers.Add(Helpers.GetPlayerById(roleEntry.m_PlayerIds[j]));

                            for (int k = 0; k < teamMembers.Count; k++)
                            {
                                for (int l = 0; l < __instance.DHCOPOOJCLN.Count; l++)
                                {
                                    if (teamMembers[k] != null && __instance.DHCOPOOJCLN[l].NameText.Text == teamMembers[k].nameText.Text)
                                    {
                                        if (OptionTables.GetBoolFromReference(SameRolesKnowEachOther) || (OptionTables.GetBoolFromReference(ShowSheriff) && RoleRegistry.IsSheriff(teamMembers[k].PlayerId)) || teamMembers[k].PlayerId == PlayerControl.LocalPlayer.PlayerId) highlightedVoteAreas.Add(new VoteAreaHighlight() { voteArea = __instance.DHCOPOOJCLN[l], _RoleInfo = roleEntry.m_Info });
                                    }
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Applies entries in list order, so for an area listed twice the later color wins and
            /// both tags are appended.
            /// </summary>
            private static void UpdatePlayerVoteAreas()
            {
                for (int i = 0; i < highlightedVoteAreas.Count; i++)
                {
                    highlightedVoteAreas[i].voteArea.NameText.Color = highlightedVoteAreas[i]._RoleInfo.color;
                    // A player named Bob with a role named Sheriff becomes "Bob
                    // [hex](Sheriff)[FFFFFFFF]", where hex is the role's _HexColor and [FFFFFFFF]
                    // returns any later text to white.
                    highlightedVoteAreas[i].voteArea.NameText.Text += " [" + highlightedVoteAreas[i]._RoleInfo._HexColor + "](" + highlightedVoteAreas[i]._RoleInfo._Name +")[FFFFFFFF]";
                }
            }

            private static void AddLoverHearts (MeetingHud __instance)
            {
                // Every vote area whose name matches a lover gets a heart icon, which can include
                // the local player's own area.
                if (__instance.DHCOPOOJCLN.Count > 0)
                {
                    for (int i = 0; i < __instance.DHCOPOOJCLN.Count; i++)
                    {
                        for (int j = 0; j < PlayerControl.AllPlayerControls.Count; j++)
                        {
                            // m_LoverHeartsAdded is set only when an icon is actually created. If nothing
                            // matches, the next frame tries again.
                            if (__instance.DHCOPOOJCLN[i].NameText.Text == PlayerControl.AllPlayerControls[j].nameText.Text && RoleRegistry.IsLover(PlayerControl.AllPlayerControls[j].PlayerId))
                            {
                                PluginLog.logger.LogMessage($"Added Lover Icon");
                                LoverPair.CreateLoverIconInVoteArea(__instance.DHCOPOOJCLN[i]);
                                m_LoverHeartsAdded = true;
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Runs after every MeetingHud.Update frame and does nothing while MeetingHud.Instance
            /// is null.
            /// </summary>
            public static void Postfix(MeetingHud __instance)
            {
                if (MeetingHud.Instance != null)
                {
                    __instance.gameObject.layer = 5;
                    // Emptied first so that tags from the previous frame are not applied again on
                    // top of this frame's entries.
                    highlightedVoteAreas.Clear();
                    UpdateMeetingHud(__instance);
                    // Own-role entries come before informant entries, which fixes the order in
                    // which tags are appended and which color is applied last.
                    InformantUpdateMeetingHud(__instance);

                    // Hearts are drawn only for a local lover when the Lover modifier lists
                    // exactly two players, and are no longer attempted once an icon has been
                    // created this meeting.
                    if (!m_LoverHeartsAdded && RoleRegistry.IsLover(PlayerControl.LocalPlayer.PlayerId) && RoleRegistry.m_Modifiers[ModifierId.Lover].playerIds.Count == 2) AddLoverHearts(__instance);

                    UpdatePlayerVoteAreas();
                }
            }
        }
    }
}
