/*
 * Keeps roles, settings, dragged bodies, revives, disguises, sheriff and arsonist kills and decoys
 * in step across every client in a match. Most actions come as a pair. An Rpc-prefixed method
 * writes the action's player ids into a custom RPC using StartRpcImmediately and
 * FinishRpcImmediately, then applies the same change on the sending client. A matching method
 * without the prefix applies that change from plain ids or from the received MessageReader. Both
 * sides change shared static state in RoleRegistry, DragBodyState, DisguiseState,
 * SheriffKillState, OptionTables and LoverPair, so each reader must read bytes in exactly the
 * order its sender wrote them. Role assignment ends with the same lover-pair rebuild, setup calls
 * and name colouring on the sender and on every receiver.
 */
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
    public static class RpcHandler
    {
        /// <summary>
        /// Broadcasts the whole role and modifier assignment. For each role, in the registry's key
        /// order, it writes one length-prefixed byte array of player ids, then one array per
        /// modifier. For example, a Sheriff list [2,5] followed by a role with no players writes
        /// two arrays, the second empty. Empty lists still take a slot, so the reader stays
        /// aligned.
        /// </summary>
        public static void RpcSetRoles()
        {
            PluginLog.logger.LogMessage($"RPC: Setting Roles");
            MessageWriter messageWriter = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId, (byte)CustomRPC.SetRoles, SendOption.None);

            // The keys are a snapshot of the same dictionary, and nothing changes it during the
            // loop, so TryGetValue succeeds for each key and exactly one array is written per key.
            foreach (RoleId role in RoleRegistry.roles.Keys.ToList())
            {
                RoleRegistry.RoleEntry roleInfo = null;
                if (RoleRegistry.roles.TryGetValue(role, out roleInfo))
                    messageWriter.WriteBytesAndSize(roleInfo.m_PlayerIds.ToArray());
            }

            foreach (ModifierId modifier in RoleRegistry.m_Modifiers.Keys.ToList())
            {
                RoleRegistry.ModifierEntry modifierInfo = null;
                if (RoleRegistry.m_Modifiers.TryGetValue(modifier, out modifierInfo))
                    messageWriter.WriteBytesAndSize(modifierInfo.playerIds.ToArray());
            }

            // After sending, the sender rebuilds its own derived state exactly as SetRoles does on
            // receivers.
            AmongUsClient.Instance.FinishRpcImmediately(messageWriter);
            LoverPair.ResetAllInformation();
            // The lover pair is only filled when the Lover modifier has exactly two ids. With 0, 1
            // or 3 ids, LoverPair stays in the state ResetAllInformation left it in. The ?. keeps
            // the info null when a player lookup yields null.
            if (RoleRegistry.m_Modifiers[ModifierId.Lover].playerIds.Count == 2)
            {
                // First Player Entry is the firstLover
                LoverPair.firstLover = Helpers.GetPlayerById(RoleRegistry.m_Modifiers[ModifierId.Lover].playerIds[0]);
                // Second Player Entry is the player with the Code Image
                LoverPair._SecondLover = Helpers.GetPlayerById(RoleRegistry.m_Modifiers[ModifierId.Lover].playerIds[1]);
                LoverPair._FirstLoverInfo = LoverPair.firstLover?.GetPlayerInfo();
                LoverPair._SecondLoverInfo = LoverPair._SecondLover?.GetPlayerInfo();

            }

            // These setups run only after this client's role and modifier lists are final.
            // SetRoleColors runs last, so it sees those same lists.
            ArsonistRole.Setup();
            DoctorRevive.Setup();
            DecoyManager.Setup();
            SetRoleColors();
        }

        /// <summary>
        /// Receiving side of RpcSetRoles. It replaces each role's list, and then each modifier's
        /// list, with the next array from the message. It relies on this client holding the same
        /// keys in the same order as the sender. An extra or missing key shifts every later array
        /// onto the wrong role.
        /// </summary>
        public static void SetRoles(MessageReader message)
        {
            PluginLog.logger.LogMessage($"Setting Roles");

            foreach (RoleId role in RoleRegistry.roles.Keys.ToList())
            {
                RoleRegistry.RoleEntry roleInfo = null;
                if (RoleRegistry.roles.TryGetValue(role, out roleInfo))
                    roleInfo.m_PlayerIds = message.ReadBytesAndSize().ToList();
            }

            foreach (ModifierId modifier in RoleRegistry.m_Modifiers.Keys.ToList())
            {
                RoleRegistry.ModifierEntry modifierInfo = null;
                if (RoleRegistry.m_Modifiers.TryGetValue(modifier, out modifierInfo))
                    modifierInfo.playerIds = message.ReadBytesAndSize().ToList();
            }

            // Same rebuild and setup order as the sender, so every client ends with identical
            // lover and role-dependent state.
            LoverPair.ResetAllInformation();
            if (RoleRegistry.m_Modifiers[ModifierId.Lover].playerIds.Count == 2)
            {
                // First Player Entry is the firstLover
                LoverPair.firstLover = Helpers.GetPlayerById(RoleRegistry.m_Modifiers[ModifierId.Lover].playerIds[0]);
                // Second Player Entry is the player with the Code Image
                LoverPair._SecondLover = Helpers.GetPlayerById(RoleRegistry.m_Modifiers[ModifierId.Lover].playerIds[1]);
                LoverPair._FirstLoverInfo = LoverPair.firstLover?.GetPlayerInfo();
                LoverPair._SecondLoverInfo = LoverPair._SecondLover?.GetPlayerInfo();
            }

            ArsonistRole.Setup();
            DoctorRevive.Setup();
            DecoyManager.Setup();
            SetRoleColors();
        }

        /// <summary>
        /// Colours name tags from the role lists. With ShowSheriff on, every client colours every
        /// sheriff. With SameRolesKnowEachOther on, only roles whose list contains the local player
        /// are coloured. For example, if the local id is 4 and its role list is [4,9], this client
        /// colours players 4 and 9, and no other client does so on its behalf.
        /// </summary>
        public static void SetRoleColors()
        {
            if (CustomOptionId.ShowSheriff.GetBoolFromReference())
            {
                for (int i = 0; i < RoleRegistry.roles[RoleId.Sheriff].m_PlayerIds.Count; i++)
                    Helpers.GetPlayerById(RoleRegistry.roles[RoleId.Sheriff].m_PlayerIds[i]).SetRoleNameColor(RoleRegistry.roles[RoleId.Sheriff].m_Info);
            }

            if (CustomOptionId.SameRolesKnowEachOther.GetBoolFromReference())
            {
                foreach (RoleId role in RoleRegistry.roles.Keys.ToList())
                {
                    RoleRegistry.RoleEntry roleInfo = null;
                    if (RoleRegistry.roles.TryGetValue(role, out roleInfo) && roleInfo.m_PlayerIds.Contains(PlayerControl.LocalPlayer.PlayerId))
                    {
                        for (int i = 0; i < roleInfo.m_PlayerIds.Count; i++)
                            Helpers.GetPlayerById(roleInfo.m_PlayerIds[i]).SetRoleNameColor(roleInfo.m_Info);
                    }
                }
            }
        }

        /// <summary>
        /// Writes every option row's current value in table order. No count is sent, so the
        /// receiver must have the same number of rows in the same order.
        /// </summary>
        public static void RpcSyncSettings()
        {
            MessageWriter messageWriter = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId, (byte)CustomRPC.SyncSettings, SendOption.None);
            for (int i = 0; i < OptionTables.optionRows.Length; i++)
                messageWriter.Write(OptionTables.optionRows[i].m_Value);
            AmongUsClient.Instance.FinishRpcImmediately(messageWriter);
        }

        /// <summary>
        /// Reads exactly one byte per row, in table order, and overwrites the local value. The
        /// stream lines up only while each value the sender wrote took one byte.
        /// </summary>
        public static void SyncSettings(MessageReader message)
        {
            for (int i = 0; i < OptionTables.optionRows.Length; i++)
                OptionTables.optionRows[i].m_Value = message.ReadByte();
        }

        /// <summary>
        /// Payload is the dragger id, then the body's player id. DragBody reads them in that order
        /// and is also applied locally.
        /// </summary>
        public static void RpcDragBody(byte draggingPlayerId, byte deadPlayerId)
        {
            MessageWriter messageWriter = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId, (byte)CustomRPC.DragBody, SendOption.None);
            messageWriter.Write(draggingPlayerId);
            messageWriter.Write(deadPlayerId);
            AmongUsClient.Instance.FinishRpcImmediately(messageWriter);

            DragBody(draggingPlayerId, deadPlayerId);
        }

        /// <summary>
        /// Attaches the DeadBody whose ParentId equals deadPlayerId to the dragging player. If no
        /// such body exists, nothing changes, not even the clue flag.
        /// </summary>
        public static void DragBody(byte draggingPlayerId, byte deadPlayerId)
        {
            byte bodyPlayerId = deadPlayerId;
            PlayerControl draggingPlayer = Helpers.GetPlayerById(draggingPlayerId);
            PlayerControl deadPlayer = Helpers.GetPlayerById(bodyPlayerId);

            DeadBody deadBody = UnityEngine.Object.FindObjectsOfType<DeadBody>().FirstOrDefault(b => b.ParentId == bodyPlayerId);
            if (deadBody != null)
            {
                // Works on a copied list because DropBody removes entries from draggedBodies. The
                // break after the first match keeps each body tied to at most one dragger.
                List<DragBodyState.DragInfo> dragInfos = DragBodyState.draggedBodies.Values.ToList();
                // First drop this body if another player is dragging it
                for (int i = 0; i < dragInfos.Count; i++)
                {
                    if (dragInfos[i].m_Body.ParentId == deadBody.ParentId)
                    {
                        DropBody(dragInfos[i].dragger.PlayerId);
                        break;
                    }
                }

                // Stores the dragger id, both players, the body and the body's current local
                // position as the new drag entry.
                DragBodyState.AddDragBodyProperty(draggingPlayerId, draggingPlayer, deadPlayer, deadBody, deadBody.transform.localPosition);

                // The clue entry is only flagged when the dead player has one, so bodies without a
                // recorded death are skipped rather than throwing.
                if (DetectiveClues.deadPlayers.ContainsKey(bodyPlayerId))
                    DetectiveClues.deadPlayers[bodyPlayerId].m_WasDragged = true;
            }
        }

        /// <summary>
        /// Payload is only the dragger id. The drag entry is then removed locally.
        /// </summary>
        public static void RpcDropBody(byte draggingPlayerId)
        {
            MessageWriter messageWriter = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId, (byte)CustomRPC.DropBody, SendOption.None);
            messageWriter.Write(draggingPlayerId);
            AmongUsClient.Instance.FinishRpcImmediately(messageWriter);

            DropBody(draggingPlayerId);
        }

        /// <summary>
        /// Dropping is keyed by dragger, not by body, so a player id that is not dragging leaves
        /// the state as DragBodyState handles it.
        /// </summary>
        public static void DropBody(byte draggingPlayerId) => DragBodyState.RemoveDragBodyProperty(draggingPlayerId);

        /// <summary>
        /// The message carries no payload beyond its RPC id. All drag entries are then cleared
        /// locally.
        /// </summary>
        public static void RpcDropAllBodies()
        {
            PluginLog.logger.LogMessage($"RPC: Dropping all bodies");
            MessageWriter messageWriter = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId, (byte)CustomRPC.DropAllBodies, SendOption.None);
            AmongUsClient.Instance.FinishRpcImmediately(messageWriter);
            DragBodyState.DropAllBodies();
        }

        /// <summary>
        /// Payload is the target id first, then the reviver id, and RevivePlayer takes them in that
        /// order.
        /// </summary>
        public static void RpcRevivePlayer(byte targetRevivePlayerId, byte revivingPlayerId)
        {
            PluginLog.logger.LogMessage($"RPC attempting to revive player -- Reviving Player: {revivingPlayerId}" + " | Target Player: " + targetRevivePlayerId);
            MessageWriter messageWriter = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId, (byte)CustomRPC.RevivePlayer, SendOption.None);
            messageWriter.Write(targetRevivePlayerId);
            messageWriter.Write(revivingPlayerId);
            AmongUsClient.Instance.FinishRpcImmediately(messageWriter);

            RevivePlayer(targetRevivePlayerId, revivingPlayerId);
        }


        /// <summary>
        /// Revives the target at the reviver's position. If no player matches the target id,
        /// nothing happens, and the body found above is left in place.
        /// </summary>
        public static void RevivePlayer(byte targetRevivePlayerId, byte revivingPlayerId)
        {
            byte targetPlayerId = targetRevivePlayerId;
            PlayerControl targetRevivePlayer = Helpers.GetPlayerById(targetPlayerId);
            PlayerControl revivingPlayer = Helpers.GetPlayerById(revivingPlayerId);

            DeadBody deadBody = UnityEngine.Object.FindObjectsOfType<DeadBody>().FirstOrDefault(b => b.ParentId == targetPlayerId);
            PluginLog.logger.LogMessage($"Revived Player: " + targetPlayerId);
            if (targetRevivePlayer != null)
            {
                // Uses a key snapshot because dropping removes the entry. It calls the
                // broadcasting RpcDropBody, so each client that runs this also sends its own drop
                // message.
                List<byte> draggingPlayerIds = DragBodyState.draggedBodies.Keys.ToList();
                // First Drop Body of this Player ID
                for (int i = 0; i < draggingPlayerIds.Count; i++)
                {
                    if (DragBodyState.draggedBodies[draggingPlayerIds[i]]._DeadPlayer.PlayerId == targetPlayerId)
                    {
                        RpcDropBody(draggingPlayerIds[i]);
                        break;
                    }
                }

                // Revive Player
                targetRevivePlayer.Revive();
                // Moves the revived player onto the reviver, then destroys the matching corpse if
                // one was found.
                targetRevivePlayer.transform.localPosition = revivingPlayer.transform.localPosition;
                if (deadBody != null) UnityEngine.Object.Destroy(deadBody.gameObject);

                // If Local Player, remove role description text
                if (PlayerControl.LocalPlayer.PlayerId == targetPlayerId)
                {
                    // This only runs on the revived player's own client, because myTasks here is
                    // the local player's list.
                    targetRevivePlayer.myTasks.RemoveAt(0); // Remove bottom role description text
                    SheriffKillState.killCooldownStart = DateTime.UtcNow; // Remember revive time
                }

                // If Settings: Lose Impostor Role on Revive
                if (CustomOptionId.LoseRoleOnRevive.GetBoolFromReference())
                {
                    // The role is only stripped when GetRole returns a registry key and that
                    // role's info has _IsCrewmate set. Players in other roles keep their role,
                    // name colour and tasks.
                    RoleId role = targetRevivePlayer.PlayerId.GetRole();
                    if (RoleRegistry.roles.ContainsKey(role) && RoleRegistry.roles[role].m_Info._IsCrewmate)
                    {
                        RoleRegistry.roles[role].m_PlayerIds.Remove(targetRevivePlayer.PlayerId);

                        // Remove impostor description text
                        for (int i = 0; i < targetRevivePlayer.myTasks.Count; i++)
                        {
                            if (targetRevivePlayer.myTasks[i].Id == 999u)
                                targetRevivePlayer.myTasks.RemoveAt(i);
                        }

                        // Revert player Name color
                        targetRevivePlayer.nameText.Color = new Color(1f, 1f, 1f, 1f);

                        // Revert disguise Name color
                        if (DisguiseState.originalLooks.ContainsKey(targetPlayerId))
                            DisguiseState.originalLooks[targetPlayerId]._NameColor = new Color(1f, 1f, 1f, 1f); // Revert Color back to normal
                    }
                    // Remove all footprints
                    DetectiveClues.RemoveAllFootprints();
                }
            }
        }

        /// <summary>
        /// Runs on the sheriff's client against SheriffKillState.m_SheriffTarget and does nothing
        /// without a target. A valid target is an impostor, an arsonist while CanKillArsonist is
        /// on, or a jester while CanKillJester is on. Any other target is a misfire.
        /// </summary>
        public static void RpcSheriffKill()
        {
            // Check Targeted Player
            if (SheriffKillState.m_SheriffTarget != null)
            {
                PluginLog.logger.LogMessage($"RPC: Sheriff (PlayerID: {PlayerControl.LocalPlayer.PlayerId}) Attempted to Kill PlayerID: {SheriffKillState.m_SheriffTarget.PlayerId}");

                // Kill Behaviour for valid targets
                if (SheriffKillState.m_SheriffTarget.IsImpostor() ||
                    (SheriffKillState.m_SheriffTarget.PlayerId.IsArsonist() && CustomOptionId.CanKillArsonist.GetBoolFromReference()) ||
                    (SheriffKillState.m_SheriffTarget.PlayerId.IsJester() && CustomOptionId.CanKillJester.GetBoolFromReference()))
                {
                    // Payload is the killer id, then the target id. SheriffKill on receivers reads
                    // them in that order.
                    MessageWriter messageWriter = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId, (byte)CustomRPC.SheriffKill, SendOption.None);
                    messageWriter.Write(PlayerControl.LocalPlayer.PlayerId);
                    messageWriter.Write(SheriffKillState.m_SheriffTarget.PlayerId);
                    AmongUsClient.Instance.FinishRpcImmediately(messageWriter);

                    // If Disguised, De-activate disguise
                    RpcDeactivateDisguise(SheriffKillState.m_SheriffTarget.PlayerId);

                    // Runs after the target's disguise is reverted, so the target dies in its own
                    // looks on this client. The jester check follows on the sender just as on
                    // receivers.
                    PlayerControl.LocalPlayer.MurderPlayer(SheriffKillState.m_SheriffTarget);
                    SheriffKillCheckJesterWin(SheriffKillState.m_SheriffTarget);
                }
                else
                {
                    // Misfire Behaviour for non-impostors
                    if (CustomOptionId.SheriffCanKillNonImpostors.GetBoolFromReference())
                    {
                        // With SheriffCanKillNonImpostors on, a misfire still kills the target and
                        // zeroes the kill timer. The self-kill below then runs as well.
                        MessageWriter messageWriter = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId, (byte)CustomRPC.SheriffKill, SendOption.None);
                        messageWriter.Write(PlayerControl.LocalPlayer.PlayerId);
                        messageWriter.Write(SheriffKillState.m_SheriffTarget.PlayerId);
                        AmongUsClient.Instance.FinishRpcImmediately(messageWriter);

                        PlayerControl.LocalPlayer.MurderPlayer(SheriffKillState.m_SheriffTarget);
                        PlayerControl.LocalPlayer.SetKillTimer(0f); // Misfire reset KillTimer
                        SheriffKillCheckJesterWin(SheriffKillState.m_SheriffTarget);
                    }

                    // Misfires on non-impostors
                    MessageWriter messageWriter2 = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId, (byte)CustomRPC.SheriffKill, SendOption.None);
                    // Writes the sheriff's own id as both killer and target, so each receiver's
                    // SheriffKill makes the sheriff murder itself. This runs on every misfire,
                    // whatever SheriffCanKillNonImpostors says.
                    messageWriter2.Write(PlayerControl.LocalPlayer.PlayerId);
                    messageWriter2.Write(PlayerControl.LocalPlayer.PlayerId);
                    AmongUsClient.Instance.FinishRpcImmediately(messageWriter2);

                    PlayerControl.LocalPlayer.MurderPlayer(PlayerControl.LocalPlayer);
                }
            }
        }

        /// <summary>
        /// Reads the killer, then the target. It zeroes the killer's timer before the murder. When
        /// both ids are equal, as in the misfire message, the sheriff kills itself.
        /// </summary>
        public static void SheriffKill(MessageReader message)
        {
            PlayerControl refPlayer = Helpers.GetPlayerById(message.ReadByte());
            PlayerControl targetPlayer = Helpers.GetPlayerById(message.ReadByte());
            refPlayer.SetKillTimer(0f); // Normal Sheriff kill reset KillTimer
            refPlayer.MurderPlayer(targetPlayer);
            SheriffKillCheckJesterWin(targetPlayer);
            PluginLog.logger.LogMessage($"Sheriff kill: " + refPlayer.PlayerId + " has killed " + targetPlayer.PlayerId);
        }

        /// <summary>
        /// Returns without change for a null or non-jester target, or when
        /// JesterWinsFromSheriffKill is off. Otherwise it sets jesterWon and rewrites every player:
        /// jesters are revived as living impostors, and everyone else is exiled, marked dead and
        /// made non-impostor. For example, with six players and one jester, only the jester is left
        /// alive.
        /// </summary>
        public static void SheriffKillCheckJesterWin(PlayerControl targetPlayer)
        {
            if (targetPlayer != null && targetPlayer.PlayerId.IsJester())
            {
                if (CustomOptionId.JesterWinsFromSheriffKill.GetBoolFromReference())
                {
                    PluginLog.logger.LogMessage($"Jester Victory Detected");
                    JesterRole.jesterWon = true;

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

        /// <summary>
        /// DisguiseState._SampledPlayer must be set before this call. Payload is the local id, then
        /// the sampled id. The flag is set before the looks are applied.
        /// </summary>
        public static void RpcActivateDisguise()
        {
            PluginLog.logger.LogMessage($"RPC: Attempting to activate disguise");
            MessageWriter messageWriter = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId, (byte)CustomRPC.ActivateDisguise, SendOption.None);
            messageWriter.Write(PlayerControl.LocalPlayer.PlayerId);
            messageWriter.Write(DisguiseState._SampledPlayer.PlayerId);
            AmongUsClient.Instance.FinishRpcImmediately(messageWriter);
            DisguiseState.disguiseActive = true;
            ActivateDisguise(PlayerControl.LocalPlayer, DisguiseState._SampledPlayer);
        }

        /// <summary>
        /// Writes refPlayerId twice to keep the two-id layout of the activation message. Passing
        /// the same player as both ref and target makes ActivateDisguise copy the player's own
        /// stored look back onto it.
        /// </summary>
        public static void RpcDeactivateDisguise(byte refPlayerId)
        {
            PluginLog.logger.LogMessage($"RPC: Attempting to de-activate disguise");
            PlayerControl refPlayer = Helpers.GetPlayerById(refPlayerId);
            MessageWriter messageWriter = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId, (byte)CustomRPC.DeactivateDisguise, SendOption.None);
            messageWriter.Write(refPlayerId);
            messageWriter.Write(refPlayerId);
            AmongUsClient.Instance.FinishRpcImmediately(messageWriter);
            DisguiseState.disguiseActive = false;
            ActivateDisguise(refPlayer, refPlayer);
        }

        /// <summary>
        /// Shared by disguise and undisguise: copies targetPlayer's stored look onto refPlayer.
        /// Original looks are stored first so originalLooks has an entry for targetPlayer before it
        /// is indexed below, where a missing key would throw. _DisguisedAs maps ref to target, and
        /// a repeat call overwrites the mapping.
        /// </summary>
        public static void ActivateDisguise(PlayerControl refPlayer, PlayerControl targetPlayer)
        {
            DisguiseState.StoreOriginalLooks();

            // Add the activation of disguise
            if (DisguiseState._DisguisedAs.ContainsKey(refPlayer.PlayerId))
                DisguiseState._DisguisedAs[refPlayer.PlayerId] = targetPlayer.PlayerId;
            else
                DisguiseState._DisguisedAs.Add(refPlayer.PlayerId, targetPlayer.PlayerId);

            PluginLog.logger.LogMessage($"Disguise: Reference Player {refPlayer.PlayerId} | Target Player {targetPlayer.PlayerId}");

            DisguiseState.PlayerLook looks = DisguiseState.originalLooks[targetPlayer.PlayerId];

            // Only perform visual changes if source has these player parts.
            if (refPlayer.MyPhysics != null)
                refPlayer.MyPhysics.SetSkin(looks.m_SkinId);
            if (refPlayer.HatRenderer != null)
                refPlayer.HatRenderer.SetHat(looks._HatId, looks.colorId);
            if (refPlayer.CurrentPet)
                UnityEngine.Object.Destroy(refPlayer.CurrentPet.gameObject);

            // The old pet is destroyed and a new one is created from the look's petId index, even
            // when the player had no pet before. The new pet is placed at the player and bound to
            // it as its source.
            refPlayer.CurrentPet = UnityEngine.Object.Instantiate<PetBehaviour>(HatManagerSingleton.PNHJJOPNHNC.AllPets[(int)looks.petId]);
            refPlayer.CurrentPet.transform.position = refPlayer.transform.position;
            refPlayer.CurrentPet.Source = refPlayer;
            // Name text and colour come from the stored look too, so a disguised player also shows
            // the other player's name.
            refPlayer.nameText.Text = looks.m_Name;
            refPlayer.nameText.Color = looks._NameColor;
            // Hide current pet if in vent, because while hidden its not set correctly
            if (refPlayer.CurrentPet != null && refPlayer.inVent)
            {
                // Both renderers get alpha 0, and each one is only touched when it exists.
                if (refPlayer.CurrentPet.rend != null) refPlayer.CurrentPet.rend.color = new Color(1f, 1f, 1f, 0f);
                if (refPlayer.CurrentPet.shadowRend != null) refPlayer.CurrentPet.shadowRend.color = new Color(1f, 1f, 1f, 0f);
            }

            // During a comms sabotage the body is painted anonymous grey instead of the look's
            // colour. The pet below always uses the look's colour.
            if (CommsAnonymity.m_CommsSabotaged)
            {
                refPlayer.GetPlayerRenderer().material.SetColor("_BackColor", CommsAnonymity._AnonymousGrey);
                refPlayer.GetPlayerRenderer().material.SetColor("_BodyColor", CommsAnonymity._AnonymousGrey);
            }
            else
            {
                // colorId indexes both the shadow and the body colour arrays, so it must be valid
                // in each.
                refPlayer.GetPlayerRenderer().material.SetColor("_BackColor", GameValues.GetShadowColors()[looks.colorId]);
                refPlayer.GetPlayerRenderer().material.SetColor("_BodyColor", GameValues.GetPlayerColors()[looks.colorId]);
            }

            if (refPlayer.CurrentPet != null)
            {
                refPlayer.CurrentPet.rend.material.SetColor("_BackColor", GameValues.GetShadowColors()[looks.colorId]);
                refPlayer.CurrentPet.rend.material.SetColor("_BodyColor", GameValues.GetPlayerColors()[looks.colorId]);
            }

            refPlayer.NetTransform.Halt(); // Stop current movement so normal players trying to report the corpse will fail.
        }

        /// <summary>
        /// The message carries no payload. All disguises are then cleared locally through
        /// DisguiseState.
        /// </summary>
        public static void RpcClearAllDisguises()
        {
            PluginLog.logger.LogMessage($"RPC: Clearing All Disguises");
            MessageWriter messageWriter = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId, (byte)CustomRPC.ClearAllDisguises, SendOption.None);
            AmongUsClient.Instance.FinishRpcImmediately(messageWriter);
            DisguiseState.ClearAllDisguises();
        }

        /// <summary>
        /// Payload is only the disposing player's id, which is also the key of that player's drag
        /// entry.
        /// </summary>
        public static void RpcDisposeBody(byte refPlayerId)
        {
            PluginLog.logger.LogMessage($"RPC: Disposing body");
            MessageWriter messageWriter = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId, (byte)CustomRPC.DisposeBody, SendOption.None);
            messageWriter.Write(refPlayerId);
            AmongUsClient.Instance.FinishRpcImmediately(messageWriter);
            DisposeBody(refPlayerId);
        }

        /// <summary>
        /// Acts only when refPlayerId is currently dragging. A blood splat is made at the vent
        /// closest to the dragger. DropBody runs before Destroy so the drag state stops referring
        /// to the body, while the local dragInfo still holds it for Destroy. With a null body, the
        /// splat is made but the drag entry stays.
        /// </summary>
        public static void DisposeBody(byte refPlayerId)
        {
            PluginLog.logger.LogMessage($"Body disposed by player: " + refPlayerId);
            DragBodyState.DragInfo dragInfo = null;
            if (DragBodyState.draggedBodies.TryGetValue(refPlayerId, out dragInfo))
            {
                if (dragInfo.dragger != null)
                    DragBodyState.CreateBloodSplat(dragInfo.dragger.GetClosestVent());
                if (dragInfo.m_Body != null)
                {
                    DropBody(refPlayerId);
                    UnityEngine.Object.Destroy(dragInfo.m_Body.gameObject);
                }
            }
        }

        /// <summary>
        /// Sends the local id, although Ignite takes no argument and acts through
        /// ArsonistRole.m_Arsonist.
        /// </summary>
        public static void RpcIgnite()
        {
            PluginLog.logger.LogMessage($"RPC: Arsonist Ignite Activate");
            MessageWriter messageWriter = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId, (byte)CustomRPC.ArsonistIgnite, SendOption.None);
            messageWriter.Write(PlayerControl.LocalPlayer.PlayerId);
            AmongUsClient.Instance.FinishRpcImmediately(messageWriter);

            Ignite();
        }

        /// <summary>
        /// Arsonist win: sets the flag, makes every arsonist a living impostor, and has m_Arsonist
        /// murder every other player. ArsonistRole.m_Arsonist must be set, because it is used
        /// before the loop and for each kill.
        /// </summary>
        public static void Ignite()
        {
            ArsonistRole.m_ArsonistWon = true; // Bool to indicate win

            #region Place all arsonist as impostors
            ArsonistRole.m_Arsonist.SetDead(false);
            ArsonistRole.m_Arsonist.SetImpostor(true);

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
                        ArsonistRole.m_Arsonist.SetKillTimer(0f);
                        ArsonistRole.m_Arsonist.MurderPlayer(PlayerControl.AllPlayerControls[i]);
                    }
                }
            }
            #endregion

            #region Ignite Red Overlay for all player to see
            // Add Red Overlay on the map for certain duration
            var baseScreen = new GameObject("ArsonistWinOverlay");
            // The overlay is parented with worldPositionStays false. The local position set after
            // the world position wins, so the sprite sits at the HUD's origin at scale 1.
            baseScreen.transform.SetParent(HudManagerPatches._HudManager.transform, false);
            var baseRenderer = baseScreen.AddComponent<SpriteRenderer>();
            baseRenderer.sprite = CustomSprites._Sprites[SpriteName.FireBurn];
            baseScreen.layer = 5;
            baseRenderer.sortingOrder = -5;
            baseScreen.transform.position = new Vector3(0, 0, 0);
            baseScreen.transform.localPosition = new Vector3(0, 0, 0);
            baseScreen.transform.localScale = new Vector3(1, 1, 1);
            baseRenderer.color = new UnityEngine.Color(1f, 1f, 1f, 0.35f); // Set transparency

            // Add Foreground Image
            var foreScreen = new GameObject("ArsonistWinOverlay2");
            // A second copy of the same sprite with sortingOrder 5, drawn above the first copy's
            // -5. Both use 0.35 alpha, so the fire tints the view from behind and in front of
            // other HUD sprites.
            foreScreen.transform.SetParent(HudManagerPatches._HudManager.transform, false);
            var foreRenderer = foreScreen.AddComponent<SpriteRenderer>();
            foreRenderer.sprite = CustomSprites._Sprites[SpriteName.FireBurn];
            foreScreen.layer = 5;
            foreRenderer.sortingOrder = 5; // Set to show on top
            foreScreen.transform.position = new Vector3(0, 0, 0);
            foreScreen.transform.localPosition = new Vector3(0, 0, 0);
            foreScreen.transform.localScale = new Vector3(1, 1, 1);
            foreRenderer.color = new UnityEngine.Color(1f, 1f, 1f, 0.35f); // Set transparency
            #endregion
        }

        /// <summary>
        /// Impostor-on-impostor kill of PlayerControlPatches.friendlyFireTarget, which does nothing
        /// without a target. Payload is the killer id, then the target id, read by
        /// ImpostorFriendlyFireKill.
        /// </summary>
        public static void RpcImpostorFriendlyFire()
        {
            if (PlayerControlPatches.friendlyFireTarget != null)
            {
                PluginLog.logger.LogMessage($"RPC: Impostor (PlayerID: {PlayerControl.LocalPlayer.PlayerId}) Attempted to Kill PlayerID: {PlayerControlPatches.friendlyFireTarget.PlayerId}");

                MessageWriter messageWriter = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId, (byte)CustomRPC.ImpostorFriendlyFire, SendOption.None);
                messageWriter.Write(PlayerControl.LocalPlayer.PlayerId);
                messageWriter.Write(PlayerControlPatches.friendlyFireTarget.PlayerId);
                AmongUsClient.Instance.FinishRpcImmediately(messageWriter);

                // If Disguised, De-activate disguise
                RpcDeactivateDisguise(PlayerControlPatches.friendlyFireTarget.PlayerId);

                // The local murder follows the disguise revert, as in the sheriff kill, but no
                // kill timer is set on this side.
                PlayerControl.LocalPlayer.MurderPlayer(PlayerControlPatches.friendlyFireTarget);
            }
        }

        /// <summary>
        /// Reads the killer, then the target, zeroes the killer's timer and performs the murder on
        /// the receiving client.
        /// </summary>
        public static void ImpostorFriendlyFireKill(MessageReader message)
        {
            PlayerControl refPlayer = Helpers.GetPlayerById(message.ReadByte());
            PlayerControl targetPlayer = Helpers.GetPlayerById(message.ReadByte());
            refPlayer.SetKillTimer(0f); // Reset KillTimer
            refPlayer.MurderPlayer(targetPlayer);
            PluginLog.logger.LogMessage($"Impostor Friendly Fire Kill: " + refPlayer.PlayerId + " has killed " + targetPlayer.PlayerId);
        }

        /// <summary>
        /// Each decoy RPC carries one or two ids and then calls the matching DecoyManager method
        /// locally with the same values.
        /// </summary>
        public static void RpcCreateDecoy(PlayerControl refPlayer)
        {
            MessageWriter messageWriter = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId, (byte)CustomRPC.CreateDecoy, SendOption.None);
            messageWriter.Write(refPlayer.PlayerId);
            AmongUsClient.Instance.FinishRpcImmediately(messageWriter);

            DecoyManager.CreateDecoy(refPlayer);
        }

        public static void RpcDestroyDecoy(byte refPlayerId)
        {
            MessageWriter messageWriter = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId, (byte)CustomRPC.DestroyDecoy, SendOption.None);
            messageWriter.Write(refPlayerId);
            AmongUsClient.Instance.FinishRpcImmediately(messageWriter);
            DecoyManager.DestroyDecoy(refPlayerId);
        }

        /// <summary>
        /// Decoy ids are offset from player ids, so the offset is subtracted and only the real
        /// player id goes on the wire. For example, with an offset of 100, decoy 103 maps to player
        /// 3. The byte cast wraps if decoyId is below the offset.
        /// </summary>
        public static void RpcMurderDecoy(byte killerId, byte decoyId)
        {
            byte targetPlayerId = (byte)(decoyId - DecoyManager.m_DecoyIdOffset);
            MessageWriter messageWriter = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId, (byte)CustomRPC.MurderDecoy, SendOption.None);
            messageWriter.Write(killerId);
            messageWriter.Write(targetPlayerId);
            AmongUsClient.Instance.FinishRpcImmediately(messageWriter);
            DecoyManager.MurderDecoy(Helpers.GetPlayerById(killerId), targetPlayerId);
        }

        public static void RpcSwapDecoy(byte refPlayerId)
        {
            MessageWriter messageWriter = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId, (byte)CustomRPC.SwapDecoy, SendOption.None);
            messageWriter.Write(refPlayerId);
            AmongUsClient.Instance.FinishRpcImmediately(messageWriter);
            DecoyManager.SwapDecoy(refPlayerId);
        }
    }
}
