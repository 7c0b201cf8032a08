/*
 * Harmony patches on the player object carry the mod's roles through the player's lifecycle. When
 * tasks are set, the local player gets text entries at the top of the task list for a fake-task
 * header, the role description and the lover's name. HandleRpc decodes custom RPCs and hands them
 * to their handlers. Murders by a sheriff briefly flag the sheriff as impostor, and deaths record
 * clues, cache new bodies for comms anonymity, drop dragged bodies, remove decoys, kill the other
 * lover and check win conditions. Reports and meetings first drop all dragged bodies, and task
 * completion by an informant drives the reveals.
 */
using Hazel;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using HarmonyLib;
using System;
using TownOfImpostors.Properties;
using TownOfImpostors.Classes;
using TownOfImpostors.Shared;
using TownOfImpostors.Roles;
using TownOfImpostors.Consumers;
using TownOfImpostors.Enums;
using TownOfImpostors.Tasks;
using TownOfImpostors.Definitions;
using TownOfImpostors.Exporters;
using TownOfImpostors.Writers;
using TownOfImpostors.Composer;
using static TownOfImpostors.Classes.RoleRegistry;

namespace TownOfImpostors.Models
{
    [HarmonyPatch]
    public static class PlayerControlPatches
    {
        /// <summary>
        /// Written each HUD update by HudManagerPatches: the closest impostor in kill range when
        /// friendly fire is allowed, otherwise null.
        /// </summary>
        public static PlayerControl friendlyFireTarget;
        /// <summary>
        /// Set true at the end of SetImportantTaskText and reset to false on each step of the
        /// CoSetTasks enumerator.
        /// </summary>
        public static bool importantTextAdded;

        /// <summary>
        /// Adds text only when __instance is the local player. Each entry is inserted at index 0,
        /// so the list shows the lover line first, then the role description, then the fake-task
        /// header. Every entry gets id 999, which the informant task count in CompleteTask skips.
        /// </summary>
        private static void SetImportantTaskText(PlayerControl __instance)
        {
            if ((PlayerControl.LocalPlayer != null) && (__instance.PlayerId == PlayerControl.LocalPlayer.PlayerId))
            {
                // Jester and arsonist get an extra header entry named FakeTasks above their tasks.
                if (RoleRegistry.IsJester(PlayerControl.LocalPlayer.PlayerId) || RoleRegistry.IsArsonist(PlayerControl.LocalPlayer.PlayerId))
                {
                    ImportantTextTask importantTextTask = new GameObject("FakeTasks").AddComponent<ImportantTextTask>();
                    importantTextTask.GJAPPOMNAIO(999u);
                    importantTextTask.transform.SetParent(__instance.transform, worldPositionStays: false);
                    importantTextTask.Text = "[FFFFFFFF]假任务:[FFFFFFFF]";
                    __instance.myTasks.Insert(0, importantTextTask);
                }

                // The break means only the first role, in the dictionary's key order, whose player
                // ids contain the local player gets a description.
                List<RoleId> candidateDefs = roles.Keys.ToList();
                for (int i = 0; i < candidateDefs.Count; i++)
                {
                    RoleRegistry.RoleEntry role = null;
                    if (roles.TryGetValue(candidateDefs[i], out role) && role.m_PlayerIds.Contains(PlayerControl.LocalPlayer.PlayerId))
                    {
                        ImportantTextTask roleTask = new GameObject("RoleDescription").AddComponent<ImportantTextTask>();
                        roleTask.GJAPPOMNAIO(999u);
                        roleTask.transform.SetParent(__instance.transform, worldPositionStays: false);
                        roleTask.Text = role.m_Info.m_TaskText + "\n";
                        __instance.myTasks.Insert(0, roleTask);
                        break;
                    }
                }

                // Needs exactly two registered lovers. The name shown is the second lover when the
                // local player is the first lover, and the first lover otherwise.
                if ((m_Modifiers[ModifierId.Lover].playerIds.Count == 2) && RoleRegistry.IsLover(PlayerControl.LocalPlayer.PlayerId))
                {
                    ImportantTextTask importantTextTask2 = new GameObject("LoverDescription").AddComponent<ImportantTextTask>();
                    importantTextTask2.GJAPPOMNAIO(999u);
                    importantTextTask2.transform.SetParent(__instance.transform, worldPositionStays: false);
                    string text = "";
                    if (LoverPair.firstLover.PlayerId == PlayerControl.LocalPlayer.PlayerId)
                    {
                        text = PlayerControlExtensions.GetPlayerName(LoverPair._SecondLover);
                    }
                    else
                    {

                        text = PlayerControlExtensions.GetPlayerName(LoverPair.firstLover);
                    }

                    // The text takes the lover modifier's hex colour, and the tag after it
                    // switches back to white before the name.
                    importantTextTask2.Text = $"[{m_Modifiers[ModifierId.Lover].m_HexColor}]相恋对象[FFFFFFFF] {text}\n";
                    __instance.myTasks.Insert(0, importantTextTask2);
                }
            }

            // Set even when __instance is not the local player and nothing was added.
            importantTextAdded = true;
        }

        [HarmonyPatch(typeof(PlayerControl), nameof(PlayerControl.Start))]
        public static class PlayerControlStartPatch
        {
            public static void Postfix()
            {
            }
        }

        [HarmonyPatch(typeof(PlayerControl), nameof(PlayerControl.RpcSetInfected))]
        public static class PlayerControlRpcSetInfectedPatch
        {
            public static void Postfix()
            {
                RoleRegistry.SetSpecialCustomRoles();
            }
        }

        [HarmonyPatch(typeof(PlayerControl), nameof(PlayerControl.HandleRpc))]
        public static class PlayerControlHandleRpcPatch
        {
            /// <summary>
            /// Runs before the game's own handler and reacts only to custom call ids; any other id
            /// falls through the switch. Each case reads bytes in the order the sender wrote them,
            /// for example DragBody reads the dragging player's id and then the body's parent id.
            /// An exception, such as a read past the end of a short message, is logged with a
            /// version-mismatch hint and swallowed. Because a void prefix cannot skip the original,
            /// the base handler still runs afterwards.
            /// </summary>
            public static void Prefix([HarmonyArgument(1)] MessageReader message, [HarmonyArgument(0)] int callId)
            {
                try
                {
                    switch (callId)
                    {
                        case (int)CustomRPC.DragBody:
                            {
                                byte reporter = message.ReadByte();
                                byte bodyParentId = message.ReadByte();
                                RpcHandler.DragBody(reporter, bodyParentId);
                                break; 
                            }
                        case (int)CustomRPC.DropBody:
                            {
                                RpcHandler.DropBody(message.ReadByte());
                                break; 
                            }
                        case (int)CustomRPC.RevivePlayer:
                            {
                                byte reporter = message.ReadByte();
                                byte target = message.ReadByte();
                                RpcHandler.RevivePlayer(reporter, target);
                                break; 
                            }
                        case (int)CustomRPC.SetRoles:
                            {
                                // These cases pass the whole reader on, so their handlers do their
                                // own reads.
                                RpcHandler.SetRoles(message);
                                break; 
                            }
                        case (int)CustomRPC.SyncSettings:
                            {
                                RpcHandler.SyncSettings(message);
                                break; 
                            }
                        case (int)CustomRPC.SheriffKill:
                            {
                                RpcHandler.SheriffKill(message);
                                break; 
                            }
                        case (int)CustomRPC.ActivateDisguise:
                            {
                                PlayerControl disguiser = Helpers.GetPlayerById(message.ReadByte());
                                PlayerControl target = Helpers.GetPlayerById(message.ReadByte());
                                RpcHandler.ActivateDisguise(disguiser, target);
                                break; 
                            }
                        case (int)CustomRPC.DeactivateDisguise:
                            {
                                PlayerControl disguisedPlayer = Helpers.GetPlayerById(message.ReadByte());
                                PlayerControl target = Helpers.GetPlayerById(message.ReadByte());
                                RpcHandler.ActivateDisguise(disguisedPlayer, target);
                                break; 
                            }
                        case (int)CustomRPC.ClearAllDisguises:
                            {
                                DisguiseState.ClearAllDisguises();
                                break; 
                            }
                        case (int)CustomRPC.DisposeBody:
                            {
                                RpcHandler.DisposeBody(message.ReadByte());
                                break; 
                            }
                        case (int)CustomRPC.DropAllBodies:
                            {
                                DragBodyState.DropAllBodies();
                                break; 
                            }
                        case (int)CustomRPC.ArsonistIgnite:
                            {
                                RpcHandler.Ignite();
                                break; 
                            }
                        case (int)CustomRPC.ImpostorFriendlyFire:
                            {
                                RpcHandler.ImpostorFriendlyFireKill(message);
                                break; 
                            }
                        case (int)CustomRPC.CreateDecoy:
                            {
                                // The player id is resolved to a PlayerControl here, while
                                // DestroyDecoy and SwapDecoy take the raw id.
                                DecoyManager.CreateDecoy(Helpers.GetPlayerById(message.ReadByte()));
                                break; 
                            }
                        case (int)CustomRPC.DestroyDecoy:
                            {
                                DecoyManager.DestroyDecoy(message.ReadByte());
                                break; 
                            }
                        // Reads the killer's id first, then the parent id of the decoy's body.
                        case (int)CustomRPC.MurderDecoy:
                            {
                                PlayerControl decoyKiller = Helpers.GetPlayerById(message.ReadByte());
                                byte bodyParentId = message.ReadByte();
                                DecoyManager.MurderDecoy(decoyKiller, bodyParentId);
                                break; 
                            }
                        case (int)CustomRPC.SwapDecoy:
                            {
                                DecoyManager.SwapDecoy(message.ReadByte());
                                break; 
                            }
                    }
                }
                catch (Exception ex)
                {
                    PluginLog.logger.LogMessage(ex.Message);
                    PluginLog.logger.LogMessage("RPC Error: Check that all players in the lobby have installed TownOfImpostors and have the same versions.");
                }
            }
        }

        [HarmonyPatch(typeof(PlayerControl), nameof(PlayerControl.MurderPlayer))]
        public static class PlayerControlMurderPlayerPatch
        {
            /// <summary>
            /// A sheriff killer is flagged impostor before the base kill and unflagged in the
            /// Postfix, so the flag only lasts for the kill. When the sheriff is the local player,
            /// the sheriff cooldown restarts from the current UTC time. Returning true always lets
            /// the original MurderPlayer run.
            /// </summary>
            public static bool Prefix(PlayerControl __instance, [HarmonyArgument(0)] PlayerControl victim)
            {
                if (RoleRegistry.IsSheriff(__instance.PlayerId))
                {
                    PlayerControlExtensions.SetImpostor(__instance, true);

                    if (__instance.PlayerId == PlayerControl.LocalPlayer.PlayerId)
                    {
                        SheriffKillState.killCooldownStart = DateTime.UtcNow;
                    }
                }

                return true;
            }

            public static void Postfix(PlayerControl __instance, [HarmonyArgument(0)] PlayerControl victim)
            {
                if (RoleRegistry.IsSheriff(__instance.PlayerId))
                {
                    PlayerControlExtensions.SetImpostor(__instance, value: false);
                }

                // With bloody prints on, every killer is recorded, sheriffs included.
                if (OptionTables.GetBoolFromReference(CustomOptionId.KillersLeaveBloodyPrints))
                {
                    DetectiveClues.AddKiller(__instance);
                }
            }
        }

        [HarmonyPatch(typeof(PlayerControl), nameof(PlayerControl.Die))]
        public static class PlayerControlDiePatch
        {
            public static void Postfix(PlayerControl __instance)
            {
                // The dead player is recorded for the detective before any other death handling.
                DetectiveClues.AddDeadPlayer(__instance);

                // Scans every body in the scene, not only this player's, and caches the renderer
                // of any body not yet cached, keyed by parent id. A new body is greyed at once
                // when comms are sabotaged and no fade time is left, so it matches the bodies
                // already greyed.
                var bodies = UnityEngine.Object.FindObjectsOfType<DeadBody>().ToList();
                for (var i = 0; i < bodies.Count; i++)
                {
                    if (!CommsAnonymity._BodyRenderers.ContainsKey(bodies[i].ParentId))
                    {
                        CommsAnonymity._BodyRenderers.Add(bodies[i].ParentId, bodies[i].gameObject.GetComponent<SpriteRenderer>());
                        if (CommsAnonymity.m_CommsSabotaged && CommsAnonymity.fadeTimeLeft <= 0)
                        {
                            bodies[i].GetComponent<SpriteRenderer>().material.SetColor("_BackColor", CommsAnonymity._AnonymousGrey);
                            bodies[i].GetComponent<SpriteRenderer>().material.SetColor("_BodyColor", CommsAnonymity._AnonymousGrey);
                        }
                    }
                }

                // A player who dies while dragging a body drops it.
                if ((DragBodyState.draggedBodies != null) && DragBodyState.draggedBodies.ContainsKey(__instance.PlayerId))
                {
                    RpcHandler.DropBody(__instance.PlayerId);
                }

                if (DecoyManager._Decoys.ContainsKey(__instance.PlayerId))
                {
                    DecoyManager.DestroyDecoy(__instance.PlayerId);
                }

                // Runs only when the lovers modifier, an existing lover pair and die-together are
                // all on, and the dead player is a lover. Each other lover in the list is made to
                // murder themselves.
                if (OptionTables.GetBoolFromReference(CustomOptionId.LoversModifier) && LoversExist() && OptionTables.GetBoolFromReference(CustomOptionId.LoversDieTogether) && m_Modifiers[ModifierId.Lover].playerIds.Contains(__instance.PlayerId))
                {
                    for (int i = 0; i < m_Modifiers[ModifierId.Lover].playerIds.Count; i++)
                    {
                        if (!(m_Modifiers[ModifierId.Lover].playerIds[i] == __instance.PlayerId))
                        {
                            PlayerControl otherLover = Helpers.GetPlayerById(m_Modifiers[ModifierId.Lover].playerIds[i]);

                            if (otherLover != null)
                            {
                                if (PlayerControlExtensions.IsImpostor(otherLover))
                                {
                                    otherLover.MurderPlayer(otherLover);
                                }
                                else
                                {
                                    // A non-impostor lover is flagged impostor only for this
                                    // self-kill and unflagged right after, the same wrapping used
                                    // for the sheriff.
                                    PlayerControlExtensions.SetImpostor(otherLover, true);
                                    otherLover.MurderPlayer(otherLover);
                                    PlayerControlExtensions.SetImpostor(otherLover, false);
                                }
                            }
                        }
                    }
                }

                // Win conditions are checked after the lover's death, so both deaths count.
                Helpers.CheckWinConditions();

                ShipStatus.Instance.BeginCalled = true;
            }
        }

        [HarmonyPatch(typeof(PlayerControl), nameof(PlayerControl.RpcSyncSettings))]
        public static class PlayerControlRpcSyncSettingsPatch
        {
            public static void Postfix([HarmonyArgument(0)] IGDMNKLDEPI gameOptionsData)
            {
                // The mod's own settings are sent after the base sync, and only when the lobby
                // holds more than one player.
                if (PlayerControl.AllPlayerControls.Count > 1)
                {
                    RpcHandler.RpcSyncSettings();
                }
            }
        }

        [HarmonyPatch(typeof(PlayerControl), nameof(PlayerControl.CmdReportDeadBody))]
        public static class PlayerControlCmdReportDeadBodyPatch
        {
            /// <summary>
            /// Returning false cancels the report. Only a report with a non-null playerInfo is
            /// blocked when reporting is disabled; a null one always proceeds.
            /// </summary>
            public static bool Prefix(GameData.OFKOJOKOOAK __instance, [HarmonyArgument(0)] GameData.OFKOJOKOOAK playerInfo)
            {
                if (playerInfo != null && OptionTables.GetBoolFromReference(CustomOptionId.DisableBodyReporting))
                {
                    return false;
                }

                // Before a report goes ahead, every dragged body is dropped on all clients and the
                // blood splats are cleared.
                RpcHandler.RpcDropAllBodies();

                DragBodyState.ClearBloodSplats();

                return true;
            }
        }

        [HarmonyPatch(typeof(PlayerControl), nameof(PlayerControl.CoStartMeeting))]
        public static class PlayerControlCoStartMeetingPatch
        {
            public static void Prefix(GameData.OFKOJOKOOAK __instance)
            {
                // Repeats the report cleanup at the start of every meeting.
                RpcHandler.RpcDropAllBodies();

                DragBodyState.ClearBloodSplats();
            }
        }

        [HarmonyPatch(typeof(PlayerControl), nameof(PlayerControl.SetTasks))]
        public static class PlayerControlSetTasksPatch
        {
            public static void Postfix(PlayerControl __instance)
            {
                // Runs after the base task list is built, so the inserted text lands above the
                // real tasks.
                SetImportantTaskText(__instance);
            }
        }

        [HarmonyPatch(typeof(PlayerControl.BMAHBGFMEGD), nameof(PlayerControl.BMAHBGFMEGD.MoveNext))]
        public static class CoSetTasksMoveNextPatch
        {
            public static void Postfix(PlayerControl __instance)
            {
                // Runs after every step of the task-setting coroutine, not only the last one.
                importantTextAdded = false;
            }
        }

        [HarmonyPatch(typeof(PlayerControl), nameof(PlayerControl.CompleteTask))]
        public static class PlayerControlCompleteTaskPatch
        {
            public static void Postfix(PlayerControl __instance)
            {
                // Counts the informant's remaining real tasks, skipping completed ones and those
                // with ids 999, 998, 997 and 255. Id 999 is the id of the text entries added by
                // SetImportantTaskText.
                if (__instance != null && __instance.myTasks != null && PlayerControlExtensions.PlayerDataNotNull(PlayerControl.LocalPlayer) && RoleRegistry.IsInformant(__instance.PlayerId))
                {
                    int tasksLeft = 0;
                    for (int i = 0; i < __instance.myTasks.Count; i++)
                    {
                        // A dead informant also skips a SubmitScan task whose id is 0.
                        if (PlayerControlExtensions.PlayerDataNotNull(__instance) && PlayerControlExtensions.IsDead(__instance))
                        {
                            if (__instance.myTasks[i].TaskType == CBFIAGIGOFA.SubmitScan && (__instance.myTasks[i].Id == 0))
                                continue;
                        }

                        if (!__instance.myTasks[i].IsComplete && __instance.myTasks[i].Id != 999u && __instance.myTasks[i].Id != 997u && __instance.myTasks[i].Id != 998u && !(__instance.myTasks[i].Id == 255u))
                            tasksLeft++;
                    }

                    // The count always goes to RevealInformant. For example, five tasks with three
                    // done plus the 999 role line gives 2.
                    Shared.InformantReveal.RevealInformant(__instance, tasksLeft);

                    // At zero tasks left, the impostors, jester, arsonist and crewmates are
                    // revealed, but only on the informant's own client.
                    if (tasksLeft <= 0 && __instance.PlayerId == PlayerControl.LocalPlayer.PlayerId)
                    {
                        Shared.InformantReveal.RevealImpostors();
                        Shared.InformantReveal.RevealJester();
                        Shared.InformantReveal.RevealArsonist();
                        Shared.InformantReveal.RevealCrewmates();
                    }
                }
            }
        }

    }
}
