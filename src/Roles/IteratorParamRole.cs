using System;
using System.Collections.Generic;
using System.Linq;
using InnerNet;
using UnhollowerBaseLib;
using Hazel;
using UnityEngine;
using TownOfImpostors.Configurations;
using TownOfImpostors.Definitions;
using TownOfImpostors.Tasks;
using TownOfImpostors.Models;
using TownOfImpostors.Classes;
using TownOfImpostors.Properties;
using TownOfImpostors.Shared;
using TownOfImpostors.Consumers;
using TownOfImpostors.Exporters;
using TownOfImpostors.Writers;
using TownOfImpostors.Composer;
using TownOfImpostors.Enums;
using DeathReason = KAPJFCMEBJE;
using HatManagerSingleton = DestroyableSingleton<HatManager>;

namespace TownOfImpostors.Roles
{
    public static class IteratorParamRole
    {
        public static void RpcSetRoles()
        {
            FilterInitializerConsumer.descriptorInitializer.LogMessage($"RPC: Setting Roles");
            MessageWriter messageWriter = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId, (byte)CustomRPC.SetRoles, SendOption.None);

            foreach (IgnoreDelimiterBehavior role in AttrClass.candidate.Keys.ToList())
            {
                AttrClass.OrderOrder roleInfo = null;
                if (AttrClass.candidate.TryGetValue(role, out roleInfo))
                    messageWriter.WriteBytesAndSize(roleInfo.m_RegistryOrder.ToArray());
            }

            foreach (ImageOrientation modifier in AttrClass.m_Interpreter.Keys.ToList())
            {
                AttrClass.TagPropertyWriter modifierInfo = null;
                if (AttrClass.m_Interpreter.TryGetValue(modifier, out modifierInfo))
                    messageWriter.WriteBytesAndSize(modifierInfo.identifierOrder.ToArray());
            }

            AmongUsClient.Instance.FinishRpcImmediately(messageWriter);
            QueueParserProperty.ResetAllInformation();
            if (AttrClass.m_Interpreter[ImageOrientation.Lovers].identifierOrder.Count == 2)
            {
                // First Player Entry is the listener
                QueueParserProperty.listener = MessageParamRole.GetPlayerById(AttrClass.m_Interpreter[ImageOrientation.Lovers].identifierOrder[0]);
                // Second Player Entry is the player with the Code Image
                QueueParserProperty._Code = MessageParamRole.GetPlayerById(AttrClass.m_Interpreter[ImageOrientation.Lovers].identifierOrder[1]);
                QueueParserProperty._Server = QueueParserProperty.listener?.GetPlayerInfo();
                QueueParserProperty._Broadcaster = QueueParserProperty._Code?.GetPlayerInfo();

            }

            PropertyTokenModel.Setup();
            TaskInitializer.Setup();
            FieldOrderTask.Setup();
            SetRoleColors();
        }

        public static void SetRoles(MessageReader message)
        {
            FilterInitializerConsumer.descriptorInitializer.LogMessage($"Setting Roles");

            foreach (IgnoreDelimiterBehavior role in AttrClass.candidate.Keys.ToList())
            {
                AttrClass.OrderOrder roleInfo = null;
                if (AttrClass.candidate.TryGetValue(role, out roleInfo))
                    roleInfo.m_RegistryOrder = message.ReadBytesAndSize().ToList();
            }

            foreach (ImageOrientation modifier in AttrClass.m_Interpreter.Keys.ToList())
            {
                AttrClass.TagPropertyWriter modifierInfo = null;
                if (AttrClass.m_Interpreter.TryGetValue(modifier, out modifierInfo))
                    modifierInfo.identifierOrder = message.ReadBytesAndSize().ToList();
            }

            QueueParserProperty.ResetAllInformation();
            if (AttrClass.m_Interpreter[ImageOrientation.Lovers].identifierOrder.Count == 2)
            {
                // First Player Entry is the listener
                QueueParserProperty.listener = MessageParamRole.GetPlayerById(AttrClass.m_Interpreter[ImageOrientation.Lovers].identifierOrder[0]);
                // Second Player Entry is the player with the Code Image
                QueueParserProperty._Code = MessageParamRole.GetPlayerById(AttrClass.m_Interpreter[ImageOrientation.Lovers].identifierOrder[1]);
                QueueParserProperty._Server = QueueParserProperty.listener?.GetPlayerInfo();
                QueueParserProperty._Broadcaster = QueueParserProperty._Code?.GetPlayerInfo();
            }

            PropertyTokenModel.Setup();
            TaskInitializer.Setup();
            FieldOrderTask.Setup();
            SetRoleColors();
        }

        public static void SetRoleColors()
        {
            if (BaseInitializer.ShowSheriff.GetBoolFromReference())
            {
                for (int i = 0; i < AttrClass.candidate[IgnoreDelimiterBehavior.Sheriff].m_RegistryOrder.Count; i++)
                    MessageParamRole.GetPlayerById(AttrClass.candidate[IgnoreDelimiterBehavior.Sheriff].m_RegistryOrder[i]).SetRoleNameColor(AttrClass.candidate[IgnoreDelimiterBehavior.Sheriff].m_TaskOrder);
            }

            if (BaseInitializer.SameRolesKnowEachOther.GetBoolFromReference())
            {
                foreach (IgnoreDelimiterBehavior role in AttrClass.candidate.Keys.ToList())
                {
                    AttrClass.OrderOrder roleInfo = null;
                    if (AttrClass.candidate.TryGetValue(role, out roleInfo) && roleInfo.m_RegistryOrder.Contains(PlayerControl.LocalPlayer.PlayerId))
                    {
                        for (int i = 0; i < roleInfo.m_RegistryOrder.Count; i++)
                            MessageParamRole.GetPlayerById(roleInfo.m_RegistryOrder[i]).SetRoleNameColor(roleInfo.m_TaskOrder);
                    }
                }
            }
        }

        public static void RpcSyncSettings()
        {
            MessageWriter messageWriter = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId, (byte)CustomRPC.SyncSettings, SendOption.None);
            for (int i = 0; i < WorkerClass.factoryInitializer.Length; i++)
                messageWriter.Write(WorkerClass.factoryInitializer[i].m_ExporterOrder);
            AmongUsClient.Instance.FinishRpcImmediately(messageWriter);
        }

        public static void SyncSettings(MessageReader message)
        {
            for (int i = 0; i < WorkerClass.factoryInitializer.Length; i++)
                WorkerClass.factoryInitializer[i].m_ExporterOrder = message.ReadByte();
        }

        public static void RpcDragBody(byte draggingPlayerId, byte deadPlayerId)
        {
            MessageWriter messageWriter = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId, (byte)CustomRPC.DragBody, SendOption.None);
            messageWriter.Write(draggingPlayerId);
            messageWriter.Write(deadPlayerId);
            AmongUsClient.Instance.FinishRpcImmediately(messageWriter);

            DragBody(draggingPlayerId, deadPlayerId);
        }

        public static void DragBody(byte draggingPlayerId, byte deadPlayerId)
        {
            byte bodyPlayerId = deadPlayerId;
            PlayerControl draggingPlayer = MessageParamRole.GetPlayerById(draggingPlayerId);
            PlayerControl deadPlayer = MessageParamRole.GetPlayerById(bodyPlayerId);

            DeadBody deadBody = UnityEngine.Object.FindObjectsOfType<DeadBody>().FirstOrDefault(b => b.ParentId == bodyPlayerId);
            if (deadBody != null)
            {
                List<MerchantClass.RecordOrderTask> dragInfos = MerchantClass.wrapperInitializer.Values.ToList();
                // First drop this body if another player is dragging it
                for (int i = 0; i < dragInfos.Count; i++)
                {
                    if (dragInfos[i].m_ValueOrder.ParentId == deadBody.ParentId)
                    {
                        DropBody(dragInfos[i].invocationOrder.PlayerId);
                        break;
                    }
                }

                MerchantClass.AddDragBodyProperty(draggingPlayerId, draggingPlayer, deadPlayer, deadBody, deadBody.transform.localPosition);

                if (StructTokenDef.attr.ContainsKey(bodyPlayerId))
                    StructTokenDef.attr[bodyPlayerId].m_CollectionOrder = true;
            }
        }

        public static void RpcDropBody(byte draggingPlayerId)
        {
            MessageWriter messageWriter = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId, (byte)CustomRPC.DropBody, SendOption.None);
            messageWriter.Write(draggingPlayerId);
            AmongUsClient.Instance.FinishRpcImmediately(messageWriter);

            DropBody(draggingPlayerId);
        }

        public static void DropBody(byte draggingPlayerId) => MerchantClass.RemoveDragBodyProperty(draggingPlayerId);

        public static void RpcDropAllBodies()
        {
            FilterInitializerConsumer.descriptorInitializer.LogMessage($"RPC: Dropping all bodies");
            MessageWriter messageWriter = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId, (byte)CustomRPC.DropAllBodies, SendOption.None);
            AmongUsClient.Instance.FinishRpcImmediately(messageWriter);
            MerchantClass.DropAllBodies();
        }

        public static void RpcRevivePlayer(byte targetRevivePlayerId, byte revivingPlayerId)
        {
            FilterInitializerConsumer.descriptorInitializer.LogMessage($"RPC attempting to revive player -- Reviving Player: {revivingPlayerId}" + " | Target Player: " + targetRevivePlayerId);
            MessageWriter messageWriter = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId, (byte)CustomRPC.RevivePlayer, SendOption.None);
            messageWriter.Write(targetRevivePlayerId);
            messageWriter.Write(revivingPlayerId);
            AmongUsClient.Instance.FinishRpcImmediately(messageWriter);

            RevivePlayer(targetRevivePlayerId, revivingPlayerId);
        }


        public static void RevivePlayer(byte targetRevivePlayerId, byte revivingPlayerId)
        {
            byte targetPlayerId = targetRevivePlayerId;
            PlayerControl targetRevivePlayer = MessageParamRole.GetPlayerById(targetPlayerId);
            PlayerControl revivingPlayer = MessageParamRole.GetPlayerById(revivingPlayerId);

            DeadBody deadBody = UnityEngine.Object.FindObjectsOfType<DeadBody>().FirstOrDefault(b => b.ParentId == targetPlayerId);
            FilterInitializerConsumer.descriptorInitializer.LogMessage($"Revived Player: " + targetPlayerId);
            if (targetRevivePlayer != null)
            {
                List<byte> bodyInfo = MerchantClass.wrapperInitializer.Keys.ToList();
                // First Drop Body of this Player ID
                for (int i = 0; i < bodyInfo.Count; i++)
                {
                    if (MerchantClass.wrapperInitializer[bodyInfo[i]]._TestOrder.PlayerId == targetPlayerId)
                    {
                        RpcDropBody(bodyInfo[i]);
                        break;
                    }
                }

                // Revive Player
                targetRevivePlayer.Revive();
                targetRevivePlayer.transform.localPosition = revivingPlayer.transform.localPosition;
                if (deadBody != null) UnityEngine.Object.Destroy(deadBody.gameObject);

                // If Local Player, remove role description text
                if (PlayerControl.LocalPlayer.PlayerId == targetPlayerId)
                {
                    targetRevivePlayer.myTasks.RemoveAt(0); // Remove bottom role description text
                    Proc.initializerInitializer = DateTime.UtcNow; // Remember revive time
                }

                // If Settings: Lose Impostor Role on Revive
                if (BaseInitializer.LoseRoleOnRevive.GetBoolFromReference())
                {
                    IgnoreDelimiterBehavior role = targetRevivePlayer.PlayerId.GetRole();
                    if (AttrClass.candidate.ContainsKey(role) && AttrClass.candidate[role].m_TaskOrder._ProcInitializer)
                    {
                        AttrClass.candidate[role].m_RegistryOrder.Remove(targetRevivePlayer.PlayerId);

                        // Remove impostor description text
                        for (int i = 0; i < targetRevivePlayer.myTasks.Count; i++)
                        {
                            if (targetRevivePlayer.myTasks[i].Id == 999u)
                                targetRevivePlayer.myTasks.RemoveAt(i);
                        }

                        // Revert player Name color
                        targetRevivePlayer.nameText.Color = new Color(1f, 1f, 1f, 1f);

                        // Revert disguise Name color
                        if (Producer.exception.ContainsKey(targetPlayerId))
                            Producer.exception[targetPlayerId]._BroadcasterOrder = new Color(1f, 1f, 1f, 1f); // Revert Color back to normal
                    }
                    // Remove all footprints
                    StructTokenDef.RemoveAllFootprints();
                }
            }
        }

        public static void RpcSheriffKill()
        {
            // Check Targeted Player
            if (Proc.m_SingletonInitializer != null)
            {
                FilterInitializerConsumer.descriptorInitializer.LogMessage($"RPC: Sheriff (PlayerID: {PlayerControl.LocalPlayer.PlayerId}) Attempted to Kill PlayerID: {Proc.m_SingletonInitializer.PlayerId}");

                // Kill Behaviour for valid targets
                if (Proc.m_SingletonInitializer.IsImpostor() ||
                    (Proc.m_SingletonInitializer.PlayerId.IsArsonist() && BaseInitializer.CanKillArsonist.GetBoolFromReference()) ||
                    (Proc.m_SingletonInitializer.PlayerId.IsJester() && BaseInitializer.CanKillJester.GetBoolFromReference()))
                {
                    MessageWriter messageWriter = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId, (byte)CustomRPC.SheriffKill, SendOption.None);
                    messageWriter.Write(PlayerControl.LocalPlayer.PlayerId);
                    messageWriter.Write(Proc.m_SingletonInitializer.PlayerId);
                    AmongUsClient.Instance.FinishRpcImmediately(messageWriter);

                    // If Disguised, De-activate disguise
                    RpcDeactivateDisguise(Proc.m_SingletonInitializer.PlayerId);

                    PlayerControl.LocalPlayer.MurderPlayer(Proc.m_SingletonInitializer);
                    SheriffKillCheckJesterWin(Proc.m_SingletonInitializer);
                }
                else
                {
                    // Misfire Behaviour for non-impostors
                    if (BaseInitializer.SheriffCanKillNonImpostors.GetBoolFromReference())
                    {
                        MessageWriter messageWriter = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId, (byte)CustomRPC.SheriffKill, SendOption.None);
                        messageWriter.Write(PlayerControl.LocalPlayer.PlayerId);
                        messageWriter.Write(Proc.m_SingletonInitializer.PlayerId);
                        AmongUsClient.Instance.FinishRpcImmediately(messageWriter);

                        PlayerControl.LocalPlayer.MurderPlayer(Proc.m_SingletonInitializer);
                        PlayerControl.LocalPlayer.SetKillTimer(0f); // Misfire reset KillTimer
                        SheriffKillCheckJesterWin(Proc.m_SingletonInitializer);
                    }

                    // Misfires on non-impostors
                    MessageWriter messageWriter2 = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId, (byte)CustomRPC.SheriffKill, SendOption.None);
                    messageWriter2.Write(PlayerControl.LocalPlayer.PlayerId);
                    messageWriter2.Write(PlayerControl.LocalPlayer.PlayerId);
                    AmongUsClient.Instance.FinishRpcImmediately(messageWriter2);

                    PlayerControl.LocalPlayer.MurderPlayer(PlayerControl.LocalPlayer);
                }
            }
        }

        public static void SheriffKill(MessageReader message)
        {
            PlayerControl refPlayer = MessageParamRole.GetPlayerById(message.ReadByte());
            PlayerControl targetPlayer = MessageParamRole.GetPlayerById(message.ReadByte());
            refPlayer.SetKillTimer(0f); // Normal Sheriff kill reset KillTimer
            refPlayer.MurderPlayer(targetPlayer);
            SheriffKillCheckJesterWin(targetPlayer);
            FilterInitializerConsumer.descriptorInitializer.LogMessage($"Sheriff kill: " + refPlayer.PlayerId + " has killed " + targetPlayer.PlayerId);
        }

        public static void SheriffKillCheckJesterWin(PlayerControl targetPlayer)
        {
            if (targetPlayer != null && targetPlayer.PlayerId.IsJester())
            {
                if (BaseInitializer.JesterWinsFromSheriffKill.GetBoolFromReference())
                {
                    FilterInitializerConsumer.descriptorInitializer.LogMessage($"Jester Victory Detected");
                    GlobalParserProperty.account = true;

                    for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
                    {
                        if (PlayerControl.AllPlayerControls[i] != null)
                        {
                            // Convert jesters to impostor
                            if (PlayerControl.AllPlayerControls[i].PlayerId.IsJester())
                            {
                                // Revive Jester and convert to impostor
                                PlayerControl.AllPlayerControls[i].Revive();
                                PlayerControl.AllPlayerControls[i].SetDead(false);
                                PlayerControl.AllPlayerControls[i].SetImpostor(true);
                            }
                            else
                            {
                                // Kill the player
                                PlayerControl.AllPlayerControls[i].RemoveInfected();
                                PlayerControl.AllPlayerControls[i].Die(DeathReason.Exile);
                                PlayerControl.AllPlayerControls[i].SetDead(true);
                                PlayerControl.AllPlayerControls[i].SetImpostor(false);
                            }
                        }
                    }
                }
            }
        }

        public static void RpcActivateDisguise()
        {
            FilterInitializerConsumer.descriptorInitializer.LogMessage($"RPC: Attempting to activate disguise");
            MessageWriter messageWriter = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId, (byte)CustomRPC.ActivateDisguise, SendOption.None);
            messageWriter.Write(PlayerControl.LocalPlayer.PlayerId);
            messageWriter.Write(Producer._Request.PlayerId);
            AmongUsClient.Instance.FinishRpcImmediately(messageWriter);
            Producer.publisher = true;
            ActivateDisguise(PlayerControl.LocalPlayer, Producer._Request);
        }

        public static void RpcDeactivateDisguise(byte refPlayerId)
        {
            FilterInitializerConsumer.descriptorInitializer.LogMessage($"RPC: Attempting to de-activate disguise");
            PlayerControl refPlayer = MessageParamRole.GetPlayerById(refPlayerId);
            MessageWriter messageWriter = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId, (byte)CustomRPC.DeactivateDisguise, SendOption.None);
            messageWriter.Write(refPlayerId);
            messageWriter.Write(refPlayerId);
            AmongUsClient.Instance.FinishRpcImmediately(messageWriter);
            Producer.publisher = false;
            ActivateDisguise(refPlayer, refPlayer);
        }

        public static void ActivateDisguise(PlayerControl refPlayer, PlayerControl targetPlayer)
        {
            Producer.StoreOriginalLooks();

            // Add the activation of disguise
            if (Producer._Factory.ContainsKey(refPlayer.PlayerId))
                Producer._Factory[refPlayer.PlayerId] = targetPlayer.PlayerId;
            else
                Producer._Factory.Add(refPlayer.PlayerId, targetPlayer.PlayerId);

            FilterInitializerConsumer.descriptorInitializer.LogMessage($"Disguise: Reference Player {refPlayer.PlayerId} | Target Player {targetPlayer.PlayerId}");

            Producer.BaseOrderTask looks = Producer.exception[targetPlayer.PlayerId];

            // Only perform visual changes if source has these player parts.
            if (refPlayer.MyPhysics != null)
                refPlayer.MyPhysics.SetSkin(looks.m_ListenerOrder);
            if (refPlayer.HatRenderer != null)
                refPlayer.HatRenderer.SetHat(looks._CodeOrder, looks.visitorOrder);
            if (refPlayer.CurrentPet)
                UnityEngine.Object.Destroy(refPlayer.CurrentPet.gameObject);

            refPlayer.CurrentPet = UnityEngine.Object.Instantiate<PetBehaviour>(HatManagerSingleton.PNHJJOPNHNC.AllPets[(int)looks.serverOrder]);
            refPlayer.CurrentPet.transform.position = refPlayer.transform.position;
            refPlayer.CurrentPet.Source = refPlayer;
            refPlayer.nameText.Text = looks.m_BridgeOrder;
            refPlayer.nameText.Color = looks._BroadcasterOrder;
            // Hide current pet if in vent, because while hidden its not set correctly
            if (refPlayer.CurrentPet != null && refPlayer.inVent)
            {
                if (refPlayer.CurrentPet.rend != null) refPlayer.CurrentPet.rend.color = new Color(1f, 1f, 1f, 0f);
                if (refPlayer.CurrentPet.shadowRend != null) refPlayer.CurrentPet.shadowRend.color = new Color(1f, 1f, 1f, 0f);
            }

            if (AuthenticationParserProperty.m_Model)
            {
                refPlayer.GetPlayerRenderer().material.SetColor("_BackColor", AuthenticationParserProperty._Printer);
                refPlayer.GetPlayerRenderer().material.SetColor("_BodyColor", AuthenticationParserProperty._Printer);
            }
            else
            {
                refPlayer.GetPlayerRenderer().material.SetColor("_BackColor", SingletonInitializerClass.GetShadowColors()[looks.visitorOrder]);
                refPlayer.GetPlayerRenderer().material.SetColor("_BodyColor", SingletonInitializerClass.GetPlayerColors()[looks.visitorOrder]);
            }

            if (refPlayer.CurrentPet != null)
            {
                refPlayer.CurrentPet.rend.material.SetColor("_BackColor", SingletonInitializerClass.GetShadowColors()[looks.visitorOrder]);
                refPlayer.CurrentPet.rend.material.SetColor("_BodyColor", SingletonInitializerClass.GetPlayerColors()[looks.visitorOrder]);
            }

            refPlayer.NetTransform.Halt(); // Stop current movement so normal players trying to report the corpse will fail.
        }

        public static void RpcClearAllDisguises()
        {
            FilterInitializerConsumer.descriptorInitializer.LogMessage($"RPC: Clearing All Disguises");
            MessageWriter messageWriter = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId, (byte)CustomRPC.ClearAllDisguises, SendOption.None);
            AmongUsClient.Instance.FinishRpcImmediately(messageWriter);
            Producer.ClearAllDisguises();
        }

        public static void RpcDisposeBody(byte refPlayerId)
        {
            FilterInitializerConsumer.descriptorInitializer.LogMessage($"RPC: Disposing body");
            MessageWriter messageWriter = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId, (byte)CustomRPC.DisposeBody, SendOption.None);
            messageWriter.Write(refPlayerId);
            AmongUsClient.Instance.FinishRpcImmediately(messageWriter);
            DisposeBody(refPlayerId);
        }

        public static void DisposeBody(byte refPlayerId)
        {
            FilterInitializerConsumer.descriptorInitializer.LogMessage($"Body disposed by player: " + refPlayerId);
            MerchantClass.RecordOrderTask dragInfo = null;
            if (MerchantClass.wrapperInitializer.TryGetValue(refPlayerId, out dragInfo))
            {
                if (dragInfo.invocationOrder != null)
                    MerchantClass.CreateBloodSplat(dragInfo.invocationOrder.GetClosestVent());
                if (dragInfo.m_ValueOrder != null)
                {
                    DropBody(refPlayerId);
                    UnityEngine.Object.Destroy(dragInfo.m_ValueOrder.gameObject);
                }
            }
        }

        public static void RpcIgnite()
        {
            FilterInitializerConsumer.descriptorInitializer.LogMessage($"RPC: Arsonist Ignite Activate");
            MessageWriter messageWriter = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId, (byte)CustomRPC.ArsonistIgnite, SendOption.None);
            messageWriter.Write(PlayerControl.LocalPlayer.PlayerId);
            AmongUsClient.Instance.FinishRpcImmediately(messageWriter);

            Ignite();
        }

        public static void Ignite()
        {
            PropertyTokenModel.m_Reg = true; // Bool to indicate win

            #region Place all arsonist as impostors
            PropertyTokenModel.m_Queue.SetDead(false);
            PropertyTokenModel.m_Queue.SetImpostor(true);

            for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
            {
                if (PlayerControl.AllPlayerControls[i] != null)
                {
                    // Convert all arsonists to impostor
                    if (PlayerControl.AllPlayerControls[i].PlayerId.IsArsonist())
                    {
                        PlayerControl.AllPlayerControls[i].SetDead(false);
                        PlayerControl.AllPlayerControls[i].SetImpostor(true);
                    }
                    else
                    {
                        // Those doused die and are not impostors
                        PlayerControl.AllPlayerControls[i].RemoveInfected();
                        PlayerControl.AllPlayerControls[i].SetImpostor(false);

                        // Kill the player
                        PropertyTokenModel.m_Queue.SetKillTimer(0f);
                        PropertyTokenModel.m_Queue.MurderPlayer(PlayerControl.AllPlayerControls[i]);
                    }
                }
            }
            #endregion

            #region Ignite Red Overlay for all player to see
            // Add Red Overlay on the map for certain duration
            var baseScreen = new GameObject("ArsonistWinOverlay");
            baseScreen.transform.SetParent(ValueInitializer._MapInitializer.transform, false);
            var baseRenderer = baseScreen.AddComponent<SpriteRenderer>();
            baseRenderer.sprite = ParserTokenModel._Template[Reponse.ArsonistOverlay];
            baseScreen.layer = 5;
            baseRenderer.sortingOrder = -5;
            baseScreen.transform.position = new Vector3(0, 0, 0);
            baseScreen.transform.localPosition = new Vector3(0, 0, 0);
            baseScreen.transform.localScale = new Vector3(1, 1, 1);
            baseRenderer.color = new UnityEngine.Color(1f, 1f, 1f, 0.35f); // Set transparency

            // Add Foreground Image
            var foreScreen = new GameObject("ArsonistWinOverlay2");
            foreScreen.transform.SetParent(ValueInitializer._MapInitializer.transform, false);
            var foreRenderer = foreScreen.AddComponent<SpriteRenderer>();
            foreRenderer.sprite = ParserTokenModel._Template[Reponse.ArsonistOverlay];
            foreScreen.layer = 5;
            foreRenderer.sortingOrder = 5; // Set to show on top
            foreScreen.transform.position = new Vector3(0, 0, 0);
            foreScreen.transform.localPosition = new Vector3(0, 0, 0);
            foreScreen.transform.localScale = new Vector3(1, 1, 1);
            foreRenderer.color = new UnityEngine.Color(1f, 1f, 1f, 0.35f); // Set transparency
            #endregion
        }

        public static void RpcImpostorFriendlyFire()
        {
            if (MockInitializer.systemInitializer != null)
            {
                FilterInitializerConsumer.descriptorInitializer.LogMessage($"RPC: Impostor (PlayerID: {PlayerControl.LocalPlayer.PlayerId}) Attempted to Kill PlayerID: {MockInitializer.systemInitializer.PlayerId}");

                MessageWriter messageWriter = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId, (byte)CustomRPC.ImpostorFriendlyFire, SendOption.None);
                messageWriter.Write(PlayerControl.LocalPlayer.PlayerId);
                messageWriter.Write(MockInitializer.systemInitializer.PlayerId);
                AmongUsClient.Instance.FinishRpcImmediately(messageWriter);

                // If Disguised, De-activate disguise
                RpcDeactivateDisguise(MockInitializer.systemInitializer.PlayerId);

                PlayerControl.LocalPlayer.MurderPlayer(MockInitializer.systemInitializer);
            }
        }

        public static void ImpostorFriendlyFireKill(MessageReader message)
        {
            PlayerControl refPlayer = MessageParamRole.GetPlayerById(message.ReadByte());
            PlayerControl targetPlayer = MessageParamRole.GetPlayerById(message.ReadByte());
            refPlayer.SetKillTimer(0f); // Reset KillTimer
            refPlayer.MurderPlayer(targetPlayer);
            FilterInitializerConsumer.descriptorInitializer.LogMessage($"Impostor Friendly Fire Kill: " + refPlayer.PlayerId + " has killed " + targetPlayer.PlayerId);
        }

        public static void RpcCreateDecoy(PlayerControl refPlayer)
        {
            MessageWriter messageWriter = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId, (byte)CustomRPC.CreateDecoy, SendOption.None);
            messageWriter.Write(refPlayer.PlayerId);
            AmongUsClient.Instance.FinishRpcImmediately(messageWriter);

            FieldOrderTask.CreateDecoy(refPlayer);
        }

        public static void RpcDestroyDecoy(byte refPlayerId)
        {
            MessageWriter messageWriter = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId, (byte)CustomRPC.DestroyDecoy, SendOption.None);
            messageWriter.Write(refPlayerId);
            AmongUsClient.Instance.FinishRpcImmediately(messageWriter);
            FieldOrderTask.DestroyDecoy(refPlayerId);
        }

        public static void RpcMurderDecoy(byte killerId, byte refPlayerId)
        {
            byte targetPlayerId = (byte)(refPlayerId - FieldOrderTask.m_Class);
            MessageWriter messageWriter = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId, (byte)CustomRPC.MurderDecoy, SendOption.None);
            messageWriter.Write(killerId);
            messageWriter.Write(targetPlayerId);
            AmongUsClient.Instance.FinishRpcImmediately(messageWriter);
            FieldOrderTask.MurderDecoy(MessageParamRole.GetPlayerById(killerId), targetPlayerId);
        }

        public static void RpcSwapDecoy(byte refPlayerId)
        {
            MessageWriter messageWriter = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId, (byte)CustomRPC.SwapDecoy, SendOption.None);
            messageWriter.Write(refPlayerId);
            AmongUsClient.Instance.FinishRpcImmediately(messageWriter);
            FieldOrderTask.SwapDecoy(refPlayerId);
        }
    }
}
