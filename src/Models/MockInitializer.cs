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
using TownOfImpostors.Tasks;
using TownOfImpostors.Definitions;
using TownOfImpostors.Exporters;
using TownOfImpostors.Writers;
using TownOfImpostors.Composer;
using static TownOfImpostors.Classes.AttrClass;

namespace TownOfImpostors.Models
{
    [HarmonyPatch]
    public static class MockInitializer
    {
        public static PlayerControl systemInitializer;
        public static bool readerInitializer;

        private static void SetImportantTaskText(PlayerControl __instance)
        {
            if ((PlayerControl.LocalPlayer != null) && (__instance.PlayerId == PlayerControl.LocalPlayer.PlayerId))
            {
                if (AttrClass.IsJester(PlayerControl.LocalPlayer.PlayerId) || AttrClass.IsArsonist(PlayerControl.LocalPlayer.PlayerId))
                {
                    ImportantTextTask importantTextTask = new GameObject("FakeTasks").AddComponent<ImportantTextTask>();
                    PlayerTask playerTask = importantTextTask;
                    playerTask.GJAPPOMNAIO(999u);
                    importantTextTask.transform.SetParent(__instance.transform, worldPositionStays: false);
                    importantTextTask.Text = "[FFFFFFFF]假任务:[FFFFFFFF]";
                    __instance.myTasks.Insert(0, importantTextTask);
                }

                List<IgnoreDelimiterBehavior> candidateDefs = candidate.Keys.ToList();
                for (int i = 0; i < candidateDefs.Count; i++)
                {
                    AttrClass.OrderOrder role = null;
                    if (candidate.TryGetValue(candidateDefs[i], out role) && role.m_RegistryOrder.Contains(PlayerControl.LocalPlayer.PlayerId))
                    {
                        ImportantTextTask roleTask = new GameObject("RoleDescription").AddComponent<ImportantTextTask>();
                        PlayerTask playerTask = roleTask;
                        playerTask.GJAPPOMNAIO(999u);
                        roleTask.transform.SetParent(__instance.transform, worldPositionStays: false);
                        roleTask.Text = role.m_TaskOrder.m_InitializerOrder + "\n";
                        __instance.myTasks.Insert(0, roleTask);
                        break;
                    }
                }

                if ((m_Interpreter[ImageOrientation.lover].identifierOrder.Count == 2) && AttrClass.IsLover(PlayerControl.LocalPlayer.PlayerId))
                {
                    ImportantTextTask importantTextTask2 = new GameObject("LoverDescription").AddComponent<ImportantTextTask>();
                    PlayerTask playerTask = importantTextTask2;
                    playerTask.GJAPPOMNAIO(999u);
                    importantTextTask2.transform.SetParent(__instance.transform, worldPositionStays: false);
                    string text = "";
                    if (QueueParserProperty.listener.PlayerId == PlayerControl.LocalPlayer.PlayerId)
                    {
                        text = ListenerErrorComp.GetPlayerName(QueueParserProperty._Code);
                    }
                    else
                    {

                        text = ListenerErrorComp.GetPlayerName(QueueParserProperty.listener);
                    }

                    importantTextTask2.Text = $"[{m_Interpreter[ImageOrientation.lover].m_ParamOrder}]相恋对象[FFFFFFFF] {text}\n";
                    __instance.myTasks.Insert(0, importantTextTask2);
                }
            }

            readerInitializer = true;
        }

        [HarmonyPatch(typeof(PlayerControl), nameof(PlayerControl.Start))]
        public static class MappingParserProperty
        {
            public static void Postfix()
            {
            }
        }

        [HarmonyPatch(typeof(PlayerControl), nameof(PlayerControl.RpcSetInfected))]
        public static class TokenizerInitializerConsumer
        {
            public static void Postfix()
            {
                AttrClass.SetSpecialCustomRoles();
            }
        }

        [HarmonyPatch(typeof(PlayerControl), nameof(PlayerControl.HandleRpc))]
        public static class MerchantOrder
        {
            public static void Prefix([HarmonyArgument(1)] MessageReader message, [HarmonyArgument(0)] int callId)
            {
                try
                {
                    switch (callId)
                    {
                        case 140:
                            {
                                byte reporter = message.ReadByte();
                                byte bodyParentId = message.ReadByte();
                                IteratorParamRole.DragBody(reporter, bodyParentId);
                                break; 
                            }
                        case 141:
                            {
                                byte playerId = message.ReadByte();
                                IteratorParamRole.DropBody(playerId);
                                break; 
                            }
                        case 142:
                            {
                                byte reporter = message.ReadByte();
                                byte target = message.ReadByte();
                                IteratorParamRole.RevivePlayer(reporter, target);
                                break; 
                            }
                        case 143:
                            {
                                IteratorParamRole.SetRoles(message);
                                break; 
                            }
                        case 145:
                            {
                                IteratorParamRole.SyncSettings(message);
                                break; 
                            }
                        case 146:
                            {
                                IteratorParamRole.SheriffKill(message);
                                break; 
                            }
                        case 147:
                            {
                                PlayerControl killer = MessageParamRole.GetPlayerById(message.ReadByte());
                                PlayerControl target = MessageParamRole.GetPlayerById(message.ReadByte());
                                IteratorParamRole.ActivateDisguise(killer, target);
                                break; 
                            }
                        case 148:
                            {
                                PlayerControl interrogator = MessageParamRole.GetPlayerById(message.ReadByte());
                                PlayerControl target = MessageParamRole.GetPlayerById(message.ReadByte());
                                IteratorParamRole.ActivateDisguise(interrogator, target);
                                break; 
                            }
                        case 149:
                            {
                                Producer.ClearAllDisguises();
                                break; 
                            }
                        case 150:
                            {
                                byte playerId = message.ReadByte();
                                IteratorParamRole.DisposeBody(playerId);
                                break; 
                            }
                        case 151:
                            {
                                MerchantClass.DropAllBodies();
                                break; 
                            }
                        case 152:
                            {
                                IteratorParamRole.Ignite();
                                break; 
                            }
                        case 153:
                            {
                                IteratorParamRole.ImpostorFriendlyFireKill(message);
                                break; 
                            }
                        case 154:
                            {
                                FieldOrderTask.CreateDecoy(MessageParamRole.GetPlayerById(message.ReadByte()));
                                break; 
                            }
                        case 155:
                            {
                                byte playerId = message.ReadByte();
                                FieldOrderTask.DestroyDecoy(playerId);
                                break; 
                            }
                        case 156:
                            {
                                PlayerControl bodyPlayer = MessageParamRole.GetPlayerById(message.ReadByte());
                                byte bodyParentId = message.ReadByte();
                                FieldOrderTask.MurderDecoy(bodyPlayer, bodyParentId);
                                break; 
                            }
                        case 157:
                            {
                                byte playerId = message.ReadByte();
                                FieldOrderTask.SwapDecoy(playerId);
                                break; 
                            }
                    }
                }
                catch (Exception ex)
                {
                    FilterInitializerConsumer.descriptorInitializer.LogMessage(ex.Message);
                    FilterInitializerConsumer.descriptorInitializer.LogMessage("RPC Error: Check that all players in the lobby have installed TownOfImpostors and have the same versions.");
                }
            }
        }

        [HarmonyPatch(typeof(PlayerControl), nameof(PlayerControl.MurderPlayer))]
        public static class BridgeErrorComp
        {
            public static bool Prefix(PlayerControl __instance, [HarmonyArgument(0)] PlayerControl victim)
            {
                if (AttrClass.IsSheriff(__instance.PlayerId))
                {
                    ListenerErrorComp.SetImpostor(__instance, true);

                    if (__instance.PlayerId == PlayerControl.LocalPlayer.PlayerId)
                    {
                        Proc.initializerInitializer = DateTime.UtcNow;
                    }
                }

                return true;
            }

            public static void Postfix(PlayerControl __instance, [HarmonyArgument(0)] PlayerControl victim)
            {
                if (AttrClass.IsSheriff(__instance.PlayerId))
                {
                    ListenerErrorComp.SetImpostor(__instance, value: false);
                }

                if (WorkerClass.GetBoolFromReference(BaseInitializer.KillersLeaveBloodyPrints))
                {
                    StructTokenDef.AddKiller(__instance);
                }
            }
        }

        [HarmonyPatch(typeof(PlayerControl), nameof(PlayerControl.Die))]
        public static class BroadcasterErrorComp
        {
            public static void Postfix(PlayerControl __instance)
            {
                StructTokenDef.AddDeadPlayer(__instance);

                var bodies = UnityEngine.Object.FindObjectsOfType<DeadBody>().ToList();
                for (var i = 0; i < bodies.Count; i++)
                {
                    if (!AuthenticationParserProperty._Rule.ContainsKey(bodies[i].ParentId))
                    {
                        AuthenticationParserProperty._Rule.Add(bodies[i].ParentId, bodies[i].gameObject.GetComponent<SpriteRenderer>());
                        if (AuthenticationParserProperty.m_Model && AuthenticationParserProperty.pool <= 0)
                        {
                            bodies[i].GetComponent<SpriteRenderer>().material.SetColor("_BackColor", AuthenticationParserProperty._Printer);
                            bodies[i].GetComponent<SpriteRenderer>().material.SetColor("_BodyColor", AuthenticationParserProperty._Printer);
                        }
                    }
                }

                if ((MerchantClass.wrapperInitializer != null) && MerchantClass.wrapperInitializer.ContainsKey(__instance.PlayerId))
                {
                    IteratorParamRole.DropBody(__instance.PlayerId);
                }

                if (FieldOrderTask._Thread.ContainsKey(__instance.PlayerId))
                {
                    FieldOrderTask.DestroyDecoy(__instance.PlayerId);
                }

                if (WorkerClass.GetBoolFromReference(BaseInitializer.LoversModifier) && LoversExist() && WorkerClass.GetBoolFromReference(BaseInitializer.LoversDieTogether) && m_Interpreter[ImageOrientation.lover].identifierOrder.Contains(__instance.PlayerId))
                {
                    for (int i = 0; i < m_Interpreter[ImageOrientation.lover].identifierOrder.Count; i++)
                    {
                        if (!(m_Interpreter[ImageOrientation.lover].identifierOrder[i] == __instance.PlayerId))
                        {
                            PlayerControl playerById = MessageParamRole.GetPlayerById(m_Interpreter[ImageOrientation.lover].identifierOrder[i]);

                            if (playerById != null)
                            {
                                if (ListenerErrorComp.IsImpostor(playerById))
                                {
                                    playerById.MurderPlayer(playerById);
                                }
                                else
                                {
                                    ListenerErrorComp.SetImpostor(playerById, true);
                                    playerById.MurderPlayer(playerById);
                                    ListenerErrorComp.SetImpostor(playerById, false);
                                }
                            }
                        }
                    }
                }

                MessageParamRole.CheckWinConditions();

                ShipStatus.Instance.BeginCalled = true;
            }
        }

        [HarmonyPatch(typeof(PlayerControl), nameof(PlayerControl.RpcSyncSettings))]
        public static class FacadeTokenDef
        {
            public static void Postfix([HarmonyArgument(0)] IGDMNKLDEPI gameOptionsData)
            {
                if (PlayerControl.AllPlayerControls.Count > 1)
                {
                    IteratorParamRole.RpcSyncSettings();
                }
            }
        }

        [HarmonyPatch(typeof(PlayerControl), nameof(PlayerControl.CmdReportDeadBody))]
        public static class PoolPropertyWriter
        {
            public static bool Prefix(GameData.OFKOJOKOOAK __instance, [HarmonyArgument(0)] GameData.OFKOJOKOOAK playerInfo)
            {
                if (playerInfo != null && WorkerClass.GetBoolFromReference(BaseInitializer.DisableBodyReporting))
                {
                    return false;
                }

                IteratorParamRole.RpcDropAllBodies();

                MerchantClass.ClearBloodSplats();

                return true;
            }
        }

        [HarmonyPatch(typeof(PlayerControl), nameof(PlayerControl.CoStartMeeting))]
        public static class MapParserProperty
        {
            public static void Prefix(GameData.OFKOJOKOOAK __instance)
            {
                IteratorParamRole.RpcDropAllBodies();

                MerchantClass.ClearBloodSplats();
            }
        }

        [HarmonyPatch(typeof(PlayerControl), nameof(PlayerControl.SetTasks))]
        public static class ProcOrder
        {
            public static void Postfix(PlayerControl __instance)
            {
                SetImportantTaskText(__instance);
            }
        }

        [HarmonyPatch(typeof(PlayerControl.BMAHBGFMEGD), nameof(PlayerControl.BMAHBGFMEGD.MoveNext))]
        public static class StateTaskStruct
        {
            public static void Postfix(PlayerControl __instance)
            {
                readerInitializer = false;
            }
        }

        [HarmonyPatch(typeof(PlayerControl), nameof(PlayerControl.CompleteTask))]
        public static class SingletonTask
        {
            public static void Postfix(PlayerControl __instance)
            {
                if (__instance != null && __instance.myTasks != null && ListenerErrorComp.PlayerDataNotNull(PlayerControl.LocalPlayer) && AttrClass.IsInformant(__instance.PlayerId))
                {
                    int count = 0;
                    for (int i = 0; i < __instance.myTasks.Count; i++)
                    {
                        if (ListenerErrorComp.PlayerDataNotNull(__instance) && ListenerErrorComp.IsDead(__instance))
                        {
                            if (__instance.myTasks[i].TaskType == CBFIAGIGOFA.SubmitScan && (__instance.myTasks[i].Id == 0))
                                continue;
                        }

                        if (!__instance.myTasks[i].IsComplete && __instance.myTasks[i].Id != 999u && __instance.myTasks[i].Id != 997u && __instance.myTasks[i].Id != 998u && !(__instance.myTasks[i].Id == 255u))
                            count++;
                    }

                    Shared.System.RevealInformant(__instance, count);

                    if (count <= 0 && __instance.PlayerId == PlayerControl.LocalPlayer.PlayerId)
                    {
                        Shared.System.RevealImpostors();
                        Shared.System.RevealJester();
                        Shared.System.RevealArsonist();
                        Shared.System.RevealCrewmates();
                    }
                }
            }
        }

    }
}
