using System.Collections.Generic;
using HarmonyLib;
using System.Linq;
using TownOfImpostors.Properties;
using TownOfImpostors.Classes;
using TownOfImpostors.Roles;
using Hazel;
using static TownOfImpostors.Composer.ListenerErrorComp;
using static TownOfImpostors.Writers.BaseInitializer;
using TownOfImpostors.Consumers;
using TownOfImpostors.Models;
using TownOfImpostors.Exporters;
using static TownOfImpostors.Exporters.IgnoreDelimiterBehavior;

namespace TownOfImpostors.Tasks
{
    /// <summary>
    /// Meeting screen patches that colour and tag player names by role and add lover icons.
    /// </summary>
    public static class DicOrderTask
    {
        /// <summary>
        /// True from MeetingHud.Start until MeetingHud.Close.
        /// </summary>
        public static bool @base = false;
        /// <summary>
        /// Set once lover icons have been added this meeting, so the per-frame Update adds them
        /// only once. Reset at start and close.
        /// </summary>
        public static bool m_Field = false;

        /// <summary>
        /// Rebuilt every Update frame: cleared, filled by the role scans, then applied.
        /// </summary>
        private static List<ProductOrder> highlightedVoteAreas = new List<ProductOrder>();

        public class ProductOrder
        {
            public PlayerVoteArea refOrder;
            public AttrClass.DatabaseInitializerConsumer _ExpressionOrder;
        }

        [HarmonyPatch(typeof(MeetingHud), nameof(MeetingHud.CoIntro))]
        public static class SetterPropertyWriter
        {
            /// <summary>
            /// Runs before the meeting intro: removes decoys and disguises and shows dead players.
            /// </summary>
            public static void Prefix()
            {
                FieldOrderTask.DestroyAllDecoys();
                Producer.ClearAllDisguises();
                PropertyTokenModel.ShowDeadPlayers();
            }
        }

        [HarmonyPatch(typeof(MeetingHud), nameof(MeetingHud.Start))]
        public static class CustomerParamRole
        {
            public static void Prefix()
            {
                @base = true;
                m_Field = false;
            }
        }

        [HarmonyPatch(typeof(MeetingHud), nameof(MeetingHud.Close))]
        public static class PageParamRole
        {
            public static void Postfix()
            {
                @base = false;
                m_Field = false;
            }
        }

        [HarmonyPatch(typeof(MeetingHud), nameof(MeetingHud.Update))]
        public static class ValueParserProperty
        {
            /// <summary>
            /// This whole method is gated by HighlightNamesInMeetings, including the impostor
            /// notice below. The local informant needs an entry in Shared.System._Tokenizer.
            /// </summary>
            private static void InformantUpdateMeetingHud (MeetingHud __instance)
            {
                if (WorkerClass.GetBoolFromReference(HighlightNamesInMeetings))
                {
                    if (PlayerControl.LocalPlayer != null && AttrClass.IsInformant(PlayerControl.LocalPlayer.PlayerId) && Shared.System._Tokenizer.ContainsKey(PlayerControl.LocalPlayer.PlayerId))
                    {
                        for (int i = 0; i < __instance.DHCOPOOJCLN.Count; i++)
                        {
                            for (int o = 0; o < PlayerControl.AllPlayerControls.Count; o++)
                            {
                                if (__instance.DHCOPOOJCLN[i].NameText.Text == PlayerControl.AllPlayerControls[o].nameText.Text && PlayerControl.AllPlayerControls[o] != null)
                                {
                                    // Impostors are always shown. Jester and arsonist are tested
                                    // before the crewmate option, so only their own options decide
                                    // whether they appear.
                                    if (PlayerControl.AllPlayerControls[o].PlayerDataNotNull() && PlayerControl.AllPlayerControls[o].IsImpostor())
                                    {
                                        highlightedVoteAreas.Add(new ProductOrder() { refOrder = __instance.DHCOPOOJCLN[i], _ExpressionOrder = AttrClass.m_Prototype });
                                    }
                                    else if (AttrClass.IsJester(PlayerControl.AllPlayerControls[o].PlayerId))
                                    {
                                        if (WorkerClass.GetBoolFromReference(SeeJesterAfterTasks))
                                        {
                                            highlightedVoteAreas.Add(new ProductOrder() { refOrder = __instance.DHCOPOOJCLN[i], _ExpressionOrder = AttrClass.candidate[Jester].m_TaskOrder });
                                        }
                                    }
                                    else if (AttrClass.IsArsonist(PlayerControl.AllPlayerControls[o].PlayerId))
                                    {
                                        if (WorkerClass.GetBoolFromReference(SeeArsonistAfterTasks))
                                        {
                                            highlightedVoteAreas.Add(new ProductOrder() { refOrder = __instance.DHCOPOOJCLN[i], _ExpressionOrder = AttrClass.candidate[Arsonist].m_TaskOrder });
                                        }
                                    }
                                    else if (WorkerClass.GetBoolFromReference(SeeCrewmatesAfterTasks))
                                    {
                                        IgnoreDelimiterBehavior role = AttrClass.GetRole(PlayerControl.AllPlayerControls[o].PlayerId);
                                        // A Spy is never shown to the informant.
                                        if (role != Spy)
                                        {
                                            highlightedVoteAreas.Add(new ProductOrder() { refOrder = __instance.DHCOPOOJCLN[i], _ExpressionOrder = AttrClass.candidate[role].m_TaskOrder });
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Impostors see informants who have a _Tokenizer entry.
                    if (WorkerClass.GetBoolFromReference(ImpostorNotified))
                    {
                        if (PlayerControl.LocalPlayer.PlayerDataNotNull() && PlayerControl.LocalPlayer.IsImpostor())
                        {
                            for (int i = 0; i < __instance.DHCOPOOJCLN.Count; i++)
                            {
                                for (int o = 0; o < PlayerControl.AllPlayerControls.Count; o++)
                                {
                                    if (PlayerControl.AllPlayerControls[o] != null && AttrClass.IsInformant(PlayerControl.AllPlayerControls[o].PlayerId) && Shared.System._Tokenizer.ContainsKey(PlayerControl.AllPlayerControls[o].PlayerId) && __instance.DHCOPOOJCLN[i].NameText.Text == PlayerControl.AllPlayerControls[o].nameText.Text)
                                    {
                                        highlightedVoteAreas.Add(new ProductOrder() { refOrder = __instance.DHCOPOOJCLN[i], _ExpressionOrder = AttrClass.candidate[Informant].m_TaskOrder });
                                    }
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// For each role the local player belongs to, plus Sheriff when ShowSheriff is on, this
            /// marks members of that role. A member is marked if same roles may see each other, if
            /// they are a shown sheriff, or if they are the local player, so players always see
            /// their own role.
            /// </summary>
            public static void UpdateMeetingHud(MeetingHud __instance)
            {
                // The keys are copied to a list before iterating.
                List<IgnoreDelimiterBehavior> myList = AttrClass.candidate.Keys.ToList();

                for (int i = 0; i < myList.Count; i++)
                {
                    AttrClass.OrderOrder fraction = null;
                    if (AttrClass.candidate.TryGetValue(myList[i], out fraction))
                    {
                        if (fraction.m_RegistryOrder.Contains(PlayerControl.LocalPlayer.PlayerId) || (WorkerClass.GetBoolFromReference(ShowSheriff) && myList[i] == Sheriff))
                        {
                            List<PlayerControl> teamMembers = new List<PlayerControl>();
                            for (int j = 0; j < fraction.m_RegistryOrder.Count; j++) teamMembers.Add(MessageParamRole.GetPlayerById(fraction.m_RegistryOrder[j]));

                            for (int k = 0; k < teamMembers.Count; k++)
                            {
                                for (int l = 0; l < __instance.DHCOPOOJCLN.Count; l++)
                                {
                                    // Names are matched by exact text, so this runs before the
                                    // role tag is appended. Players that GetPlayerById cannot find
                                    // are null and are skipped.
                                    if (teamMembers[k] != null && __instance.DHCOPOOJCLN[l].NameText.Text == teamMembers[k].nameText.Text)
                                    {
                                        if (WorkerClass.GetBoolFromReference(SameRolesKnowEachOther) || (WorkerClass.GetBoolFromReference(ShowSheriff) && AttrClass.IsSheriff(teamMembers[k].PlayerId)) || teamMembers[k].PlayerId == PlayerControl.LocalPlayer.PlayerId) highlightedVoteAreas.Add(new ProductOrder() { refOrder = __instance.DHCOPOOJCLN[l], _ExpressionOrder = fraction.m_TaskOrder });
                                    }
                                }
                            }
                        }
                    }
                }
            }

            private static void UpdatePlayerVoteAreas()
            {
                for (int i = 0; i < highlightedVoteAreas.Count; i++)
                {
                    // A name matched twice gets both tags and the colour of the last entry.
                    // Because informant entries are added after role entries, their colour wins.
                    highlightedVoteAreas[i].refOrder.NameText.Color = highlightedVoteAreas[i]._ExpressionOrder.attrInitializer;
                    highlightedVoteAreas[i].refOrder.NameText.Text += " [" + highlightedVoteAreas[i]._ExpressionOrder._MerchantInitializer + "](" + highlightedVoteAreas[i]._ExpressionOrder._StatusInitializer +")[FFFFFFFF]";
                }
            }

            private static void AddLoverHearts (MeetingHud __instance)
            {
                if (__instance.DHCOPOOJCLN.Count > 0)
                {
                    for (int i = 0; i < __instance.DHCOPOOJCLN.Count; i++)
                    {
                        for (int j = 0; j < PlayerControl.AllPlayerControls.Count; j++)
                        {
                            // m_Field is set only when an icon is actually created. If nothing
                            // matches, the next frame tries again.
                            if (__instance.DHCOPOOJCLN[i].NameText.Text == PlayerControl.AllPlayerControls[j].nameText.Text && AttrClass.IsLover(PlayerControl.AllPlayerControls[j].PlayerId))
                            {
                                FilterInitializerConsumer.descriptorInitializer.LogMessage($"Added Lover Icon");
                                QueueParserProperty.CreateLoverIconInVoteArea(__instance.DHCOPOOJCLN[i]);
                                m_Field = true;
                            }
                        }
                    }
                }
            }

            public static void Postfix(MeetingHud __instance)
            {
                if (MeetingHud.Instance != null)
                {
                    // The meeting HUD is put on UI layer 5.
                    __instance.gameObject.layer = 5;
                    highlightedVoteAreas.Clear();
                    UpdateMeetingHud(__instance);
                    InformantUpdateMeetingHud(__instance);

                    // Hearts are added only for a lover, only when the first lover group holds
                    // exactly two members, and only once per meeting.
                    if (!m_Field && AttrClass.IsLover(PlayerControl.LocalPlayer.PlayerId) && AttrClass.m_Interpreter[0].identifierOrder.Count == 2) AddLoverHearts(__instance);

                    // This must come last: it changes the name text that every scan above matches
                    // against.
                    UpdatePlayerVoteAreas();
                }
            }
        }
    }
}
