/*
 * Tracks informant reveals on this client. RevealInformant, gated by options and a task threshold,
 * calls RevealInformantProcess: the revealed local player gets a notice task, and an impostor
 * client recolours the player, shows a notice, records the player in _RevealedPlayers and may add
 * an arrow. RevealImpostors colours every impostor for the local player and records the local
 * player. RevealCrewmates, RevealArsonist and RevealJester recolour names by role when their
 * options are on. Update walks _RevealedPlayers and arrows, dropping an impostor's 998 notice once
 * every tracked player is dead, re-running the reveal for anyone alive again, and keeping arrows
 * aimed and shown or hidden. All state is static, so Reset must run between matches.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using HarmonyLib;
using TownOfImpostors.Composer;
using TownOfImpostors.Exporters;
using TownOfImpostors.Classes;
using TownOfImpostors.Models;
using TownOfImpostors.Properties;
using TownOfImpostors.Roles;
using TownOfImpostors.Writers;

namespace TownOfImpostors.Shared
{
    public static class InformantReveal
    {
        /// <summary>
        /// One PlayerArrow per target; AddArrow refuses a second entry for the same PlayerId, and
        /// Update repositions and shows or hides each entry.
        /// </summary>
        public static List<PlayerArrow> arrows = new List<PlayerArrow>();

        /// <summary>
        /// Players whose reveal was processed on this client, keyed by PlayerId; the first
        /// PlayerControl added for an id is kept, and RevealInformant skips any id found here.
        /// </summary>
        public static Dictionary<byte, PlayerControl> _RevealedPlayers = new Dictionary<byte, PlayerControl>();
        /// <summary>
        /// PlayerIds from _RevealedPlayers seen dead. When the two counts match, every tracked player is
        /// dead.
        /// </summary>
        public static HashSet<byte> _DeadRevealedIds = new HashSet<byte>();

        public static void Update()
        {
            // Keys are copied first, so the dictionary may change inside the loop without breaking
            // the iteration.
            var revealedIds = _RevealedPlayers.Keys.ToList();
            for (int i = 0; i < revealedIds.Count; i++)
            {
                PlayerControl revealed = null;
                if (_RevealedPlayers.TryGetValue(revealedIds[i], out revealed))
                {
                    if (revealed != null && revealed.PlayerDataNotNull())
                    {
                        if (revealed.IsDead())
                        {
                            if (!_DeadRevealedIds.Contains(revealed.PlayerId))
                                _DeadRevealedIds.Add(revealed.PlayerId);

                            // Checked after each recorded death, so the notice goes only when
                            // every tracked player is dead; e.g. with ids 3 and 7 tracked, it
                            // stays after 3 dies and goes once 7 dies too.
                            if (_RevealedPlayers.Count == _DeadRevealedIds.Count)
                            {
                                // Only an impostor's list is cleaned; tasks with Id 998 are the
                                // reveal notices that RevealInformantProcess inserts.
                                if (PlayerControl.LocalPlayer.PlayerDataNotNull() && PlayerControl.LocalPlayer.IsImpostor()
                                    && PlayerControl.LocalPlayer.myTasks != null)
                                {
                                    for (int j = 0; j < PlayerControl.LocalPlayer.myTasks.Count; j++)
                                    {
                                        if (PlayerControl.LocalPlayer.myTasks[j].Id == 998)
                                            PlayerControl.LocalPlayer.myTasks.RemoveAt(j);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A player recorded dead but now alive has the reveal processed again,
                            // which restores the notice removed above, and then leaves the dead
                            // set so a later death is counted anew.
                            if (_DeadRevealedIds.Contains(revealed.PlayerId))
                            {
                                RevealInformantProcess(revealed);

                                _DeadRevealedIds.Remove(revealed.PlayerId);
                            }
                        }
                    }
                }
            }

            for (int i = 0; i < arrows.Count; i++)
            {
                if (arrows[i].m_Target != null)
                {
                    // An arrow hides while its target is dead or while a meeting HUD or exile
                    // controller exists, and shows again otherwise.
                    if (arrows[i].m_Target.IsDead() || MeetingHud.Instance != null || ExileController.Instance != null)
                    {
                        arrows[i].m_Arrow.gameObject.SetActive(false);
                    }
                    else
                    {
                        arrows[i].m_Arrow.gameObject.SetActive(true);
                    }

                    // The target position is refreshed even while hidden, so the arrow points
                    // correctly as soon as it reappears.
                    arrows[i].m_Arrow.target = arrows[i].m_Target.transform.position;

                    // The sprite is flipped vertically only for a z rotation above 90 and up to
                    // 270 degrees; e.g. 45 and 300 keep it upright, 180 flips it, and exactly 0
                    // falls to the last branch.
                    if (arrows[i].m_Arrow.transform.eulerAngles.z > 0 && arrows[i].m_Arrow.transform.eulerAngles.z <= 90)
                    {
                        arrows[i].m_Arrow.image.flipY = false;
                    }
                    else if (arrows[i].m_Arrow.transform.eulerAngles.z > 90 && arrows[i].m_Arrow.transform.eulerAngles.z <= 270)
                    {
                        arrows[i].m_Arrow.image.flipY = true;
                    }
                    else
                    {
                        arrows[i].m_Arrow.image.flipY = false;
                    }
                }
            }
        }

        /// <summary>
        /// Null targets and targets that already have an arrow are ignored, so repeated reveals add
        /// at most one arrow per PlayerId.
        /// </summary>
        public static void AddArrow(PlayerControl targetPlayer)
        {
            if (targetPlayer != null)
            {
                for (int i = 0; i < arrows.Count; i++)
                {
                    if (arrows[i].m_Target != null && arrows[i].m_Target.PlayerId == targetPlayer.PlayerId)
                    {
                        return;
                    }
                }

                // With worldPositionStays false, both new objects keep their local transform
                // relative to the target, so the arrow moves with that player.
                GameObject arrowParent = new GameObject("InformantArrowParent");
                arrowParent.transform.SetParent(targetPlayer.transform, false);

                GameObject arrowObject = new GameObject("InformantArrow");
                arrowObject.transform.SetParent(arrowParent.transform, false);

                ArrowBehaviour arrow = arrowObject.AddComponent<ArrowBehaviour>();
                SpriteRenderer renderer = arrowObject.AddComponent<SpriteRenderer>();

                // The ArrowBehaviour's image is this renderer, which is the one Update flips.
                arrow.image = renderer;
                arrowObject.layer = 5;
                renderer.sprite = CustomSprites._Sprites[SpriteName.InformantArrow];
                renderer.sortingOrder = -5;
                // The material starts from the target's player renderer, then its _BackColor and
                // _BodyColor are set to CommsAnonymity._AnonymousGrey.
                renderer.material = targetPlayer.GetPlayerRenderer().material;
                renderer.material.SetColor("_BackColor", CommsAnonymity._AnonymousGrey);
                renderer.material.SetColor("_BodyColor", CommsAnonymity._AnonymousGrey);
                renderer.flipX = true;

                arrows.Add(new PlayerArrow()
                {
                    m_Target = targetPlayer,
                    m_Arrow = arrow
                });
            }
        }

        /// <summary>
        /// When the setting is on, recolours the names of every player whose role entry has
        /// _IsCrewmate set. The colour is also stored in DisguiseState.originalLooks.
        /// </summary>
        public static void RevealCrewmates()
        {
            if (OptionTables.GetBoolFromReference(CustomOptionId.SeeCrewmatesAfterTasks))
            {
                var roleIds = RoleRegistry.roles.Keys.ToList();
                for (int i = 0; i < roleIds.Count; i++)
                {
                    var info = RoleRegistry.roles[roleIds[i]];

                    if (info.m_Info._IsCrewmate)
                    {
                        for (int j = 0; j < info.m_PlayerIds.Count; j++)
                        {
                            // Ids that GetPlayerById does not resolve to a player are skipped.
                            var player = info.m_PlayerIds[j].GetPlayerById();
                            if (player != null)
                            {
                                player.nameText.Color = info.m_Info.color;
                                // originalLooks gets the same colour; when no entry exists yet,
                                // AddOriginalLook is called before the colour is written.
                                if (DisguiseState.originalLooks.ContainsKey(player.PlayerId))
                                    DisguiseState.originalLooks[player.PlayerId]._NameColor = info.m_Info.color;
                                else
                                {
                                    DisguiseState.AddOriginalLook(player);
                                    DisguiseState.originalLooks[player.PlayerId]._NameColor = info.m_Info.color;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Assumes RoleRegistry.roles holds the arsonist key; the indexer throws
        /// KeyNotFoundException when it is absent.
        /// </summary>
        public static void RevealArsonist()
        {
            if (OptionTables.GetBoolFromReference(CustomOptionId.SeeArsonistAfterTasks))
            {
                // Each listed id that resolves to a player gets the arsonist colour on its name
                // and in originalLooks, as in RevealCrewmates.
                for (int i = 0; i < RoleRegistry.roles[RoleId.Arsonist].m_PlayerIds.Count; i++)
                {
                    var player = RoleRegistry.roles[RoleId.Arsonist].m_PlayerIds[i].GetPlayerById();
                    if (player != null)
                    {
                        player.nameText.Color = RoleRegistry.roles[RoleId.Arsonist].m_Info.color;
                        if (DisguiseState.originalLooks.ContainsKey(player.PlayerId))
                            DisguiseState.originalLooks[player.PlayerId]._NameColor = RoleRegistry.roles[RoleId.Arsonist].m_Info.color;
                        else
                        {
                            DisguiseState.AddOriginalLook(player);
                            DisguiseState.originalLooks[player.PlayerId]._NameColor = RoleRegistry.roles[RoleId.Arsonist].m_Info.color;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works like RevealArsonist for the jester entry under SeeJesterAfterTasks; the Jester key
        /// must be present in RoleRegistry.roles, or the indexer throws.
        /// </summary>
        public static void RevealJester()
        {
            if (OptionTables.GetBoolFromReference(CustomOptionId.SeeJesterAfterTasks))
            {
                for (int i = 0; i < RoleRegistry.roles[RoleId.Jester].m_PlayerIds.Count; i++)
                {
                    var player = RoleRegistry.roles[RoleId.Jester].m_PlayerIds[i].GetPlayerById();
                    if (player != null)
                    {
                        player.nameText.Color = RoleRegistry.roles[RoleId.Jester].m_Info.color;
                        if (DisguiseState.originalLooks.ContainsKey(player.PlayerId))
                            DisguiseState.originalLooks[player.PlayerId]._NameColor = RoleRegistry.roles[RoleId.Jester].m_Info.color;
                        else
                        {
                            DisguiseState.AddOriginalLook(player);
                            DisguiseState.originalLooks[player.PlayerId]._NameColor = RoleRegistry.roles[RoleId.Jester].m_Info.color;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Repeated calls for the same PlayerId are ignored; a null refPlayer throws when PlayerId
        /// is read.
        /// </summary>
        public static void AddRevealedInformant(PlayerControl refPlayer)
        {
            if (!_RevealedPlayers.ContainsKey(refPlayer.PlayerId))
                _RevealedPlayers.Add(refPlayer.PlayerId, refPlayer);
        }

        /// <summary>
        /// Fires once the remaining task count is at or below the configured threshold. With a
        /// threshold of 2, calls with 2, 1 or 0 remaining qualify. Players already in _RevealedPlayers
        /// are skipped.
        /// </summary>
        public static void RevealInformant(PlayerControl refPlayer, int remainingTasks)
        {
            // While ImpostorNotified is off, nothing happens whatever the task count.
            if (OptionTables.GetBoolFromReference(CustomOptionId.ImpostorNotified))
            {
                if (!_RevealedPlayers.ContainsKey(refPlayer.PlayerId)
                    && remainingTasks <= OptionTables.GetValueFromReference(CustomOptionId.TasksLeftWhenImpostorsNotified))
                {
                    RevealInformantProcess(refPlayer);
                }
            }
        }

        /// <summary>
        /// The outcome depends on who is watching: the revealed player gets a self notice, an
        /// impostor gets a marked target, and any other client gets nothing.
        /// </summary>
        private static void RevealInformantProcess(PlayerControl refPlayer)
        {
            // Compared by PlayerId, so this branch runs only on the revealed player's own client.
            if (refPlayer.PlayerId == PlayerControl.LocalPlayer.PlayerId)
            {
                // Any task with Id 998 means a notice already exists, so at most one is inserted;
                // the new task passes 998 to GJAPPOMNAIO.
                bool add = true;
                if (PlayerControl.LocalPlayer != null && PlayerControl.LocalPlayer.myTasks != null)
                {
                    for (int i = 0; i < PlayerControl.LocalPlayer.myTasks.Count; i++)
                    {
                        if (PlayerControl.LocalPlayer.myTasks[i].Id == 998)
                            add = false;
                    }
                }

                if (add)
                {
                    ImportantTextTask textTask = new GameObject("RevealedText").AddComponent<ImportantTextTask>();
                    textTask.GJAPPOMNAIO(998u);
                    textTask.transform.SetParent(refPlayer.transform, false);
                    textTask.Text = "[FF0000FF]你暴露了!\n[FFFFFFFF]";
                    // Inserted at index 0, ahead of the player's existing tasks.
                    refPlayer.myTasks.Insert(0, textTask);
                }
            }
            else
            {
                if (PlayerControl.LocalPlayer.IsImpostor())
                {
                    // The name takes the informant colour, mirrored into originalLooks.
                    refPlayer.nameText.Color = RoleRegistry.roles[RoleId.Informant].m_Info.color;
                    if (DisguiseState.originalLooks.ContainsKey(refPlayer.PlayerId))
                        DisguiseState.originalLooks[refPlayer.PlayerId]._NameColor = RoleRegistry.roles[RoleId.Informant].m_Info.color;
                    else
                    {
                        DisguiseState.AddOriginalLook(refPlayer);
                        DisguiseState.originalLooks[refPlayer.PlayerId]._NameColor = RoleRegistry.roles[RoleId.Informant].m_Info.color;
                    }

                    // Same once-only check as above, so an impostor keeps a single 998 notice
                    // however many informants are revealed.
                    bool add = true;
                    if (PlayerControl.LocalPlayer.PlayerDataNotNull() && PlayerControl.LocalPlayer.IsImpostor()
                        && PlayerControl.LocalPlayer.myTasks != null)
                    {
                        for (int i = 0; i < PlayerControl.LocalPlayer.myTasks.Count; i++)
                        {
                            if (PlayerControl.LocalPlayer.myTasks[i].Id == 998)
                                add = false;
                        }
                    }

                    if (add)
                    {
                        ImportantTextTask textTask = new GameObject("InformantRevealedText").AddComponent<ImportantTextTask>();
                        textTask.GJAPPOMNAIO(998u);
                        textTask.transform.SetParent(PlayerControl.LocalPlayer.transform, false);
                        textTask.Text = "[FF0000FF]线人暴露了!\n[FFFFFFFF]";
                        PlayerControl.LocalPlayer.myTasks.Insert(0, textTask);
                    }

                    // This runs only on impostor clients. On other clients the player never enters
                    // _RevealedPlayers, so later calls are not skipped by RevealInformant's key check.
                    AddRevealedInformant(refPlayer);

                    // Arrows are added only when ShowInformantArrows is on; AddArrow itself
                    // ignores repeat targets.
                    if (OptionTables.GetBoolFromReference(CustomOptionId.ShowInformantArrows))
                        AddArrow(refPlayer);
                }
            }
        }

        /// <summary>
        /// Marks every player flagged impostor on this client with the impostor name colour in
        /// nameText and originalLooks, a single 997 notice on the local task list, and an arrow
        /// when ShowInformantArrows is on.
        /// </summary>
        public static void RevealImpostors()
        {
            for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
            {
                if (PlayerControl.AllPlayerControls[i].PlayerDataNotNull() && PlayerControl.AllPlayerControls[i].IsImpostor())
                {
                    PlayerControl.AllPlayerControls[i].nameText.Color = RoleRegistry.m_ImpostorInfo.color;
                    if (DisguiseState.originalLooks.ContainsKey(PlayerControl.AllPlayerControls[i].PlayerId))
                        DisguiseState.originalLooks[PlayerControl.AllPlayerControls[i].PlayerId]._NameColor = RoleRegistry.m_ImpostorInfo.color;
                    else
                    {
                        DisguiseState.AddOriginalLook(PlayerControl.AllPlayerControls[i]);
                        DisguiseState.originalLooks[PlayerControl.AllPlayerControls[i].PlayerId]._NameColor = RoleRegistry.m_ImpostorInfo.color;
                    }

                    if (PlayerControl.LocalPlayer != null && PlayerControl.LocalPlayer.myTasks != null)
                    {
                        bool noticeShown = false;
                        // The loop stops at the first 997 task; one is inserted for the first
                        // impostor found, so later impostors in the same call add none.
                        for (int j = 0; j < PlayerControl.LocalPlayer.myTasks.Count; j++)
                        {
                            if (PlayerControl.LocalPlayer.myTasks[j].Id == 997)
                            {
                                noticeShown = true;
                                break;
                            }
                        }

                        if (!noticeShown)
                        {
                            ImportantTextTask textTask = new GameObject("InformantInformedText").AddComponent<ImportantTextTask>();
                            textTask.GJAPPOMNAIO(997u);
                            textTask.transform.SetParent(PlayerControl.LocalPlayer.transform, false);
                            textTask.Text = "[FF0000FF]线索被揭露了!\n[FFFFFFFF]";
                            PlayerControl.LocalPlayer.myTasks.Insert(0, textTask);
                        }
                    }

                    if (OptionTables.GetBoolFromReference(CustomOptionId.ShowInformantArrows))
                        AddArrow(PlayerControl.AllPlayerControls[i]);
                }
            }

            // Recording the local player makes RevealInformant skip it from now on, and Update
            // then counts its death like any other tracked player.
            AddRevealedInformant(PlayerControl.LocalPlayer);
        }

        /// <summary>
        /// Without this, RevealInformant would skip players revealed in an earlier match and Update
        /// would keep steering old arrows.
        /// </summary>
        public static void Reset()
        {
            _RevealedPlayers.Clear();
            _DeadRevealedIds.Clear();
            arrows.Clear();
        }

        /// <summary>
        /// Pairs an arrow with the player it points at; m_Target drives both the duplicate check in
        /// AddArrow and the position update in Update.
        /// </summary>
        public class PlayerArrow
        {
            public PlayerControl m_Target;
            public ArrowBehaviour m_Arrow;
        }
    }
}
