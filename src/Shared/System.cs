using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using HarmonyLib;
using TownOfImpostors.Composer;
using TownOfImpostors.Exporters;
using TownOfImpostors.Classes;
using TownOfImpostors.Enumerators;
using TownOfImpostors.Models;
using TownOfImpostors.Properties;
using TownOfImpostors.Roles;
using TownOfImpostors.Writers;

namespace TownOfImpostors.Shared
{
    /// <summary>
    /// Tracks the informant reveal for the local client: which players are revealed, which of those
    /// are dead, and the arrows that point at them. All state is static and persists until Reset
    /// runs.
    /// </summary>
    public static class System
    {
        /// <summary>
        /// One entry per target player; AddArrow never adds a second entry for the same PlayerId.
        /// </summary>
        public static List<IndexerTaskStruct> reader = new List<IndexerTaskStruct>();

        /// <summary>
        /// Revealed players keyed by PlayerId. Entries are only added, never removed, until Reset.
        /// </summary>
        public static Dictionary<byte, PlayerControl> _Tokenizer = new Dictionary<byte, PlayerControl>();
        /// <summary>
        /// PlayerIds from _Tokenizer seen dead. When the two counts match, every tracked player is
        /// dead.
        /// </summary>
        public static HashSet<byte> _Strategy = new HashSet<byte>();

        public static void Update()
        {
            // Iterates over a copy of the keys, so the dictionary can change during the loop
            // without breaking enumeration.
            var revealds = _Tokenizer.Keys.ToList();
            for (int i = 0; i < revealds.Count; i++)
            {
                PlayerControl revealed = null;
                if (_Tokenizer.TryGetValue(revealds[i], out revealed))
                {
                    if (revealed != null && revealed.PlayerDataNotNull())
                    {
                        if (revealed.IsDead())
                        {
                            if (!_Strategy.Contains(revealed.PlayerId))
                                _Strategy.Add(revealed.PlayerId);

                            // Runs only once every revealed player is dead; the 998 notice is then
                            // taken off an impostor's task list.
                            if (_Tokenizer.Count == _Strategy.Count)
                            {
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
                            // A player marked dead who is alive again is revealed again, and the
                            // dead mark is then dropped so this runs once per return.
                            if (_Strategy.Contains(revealed.PlayerId))
                            {
                                RevealInformantProcess(revealed);

                                _Strategy.Remove(revealed.PlayerId);
                            }
                        }
                    }
                }
            }

            for (int i = 0; i < reader.Count; i++)
            {
                if (reader[i].m_WatcherOrder != null)
                {
                    // Arrows stay hidden while their target is dead and while a meeting or exile
                    // screen is up, and reappear afterwards.
                    if (reader[i].m_WatcherOrder.IsDead() || MeetingHud.Instance != null || ExileController.Instance != null)
                    {
                        reader[i].m_PoolOrder.gameObject.SetActive(false);
                    }
                    else
                    {
                        reader[i].m_PoolOrder.gameObject.SetActive(true);
                    }

                    reader[i].m_PoolOrder.target = reader[i].m_WatcherOrder.transform.position;

                    // Flips the sprite vertically for angles in (90, 270] so it is never drawn
                    // upside down. For example, z = 180 is flipped, while z = 45 or z = 300 is
                    // not. Exactly 0 falls to the last branch.
                    if (reader[i].m_PoolOrder.transform.eulerAngles.z > 0 && reader[i].m_PoolOrder.transform.eulerAngles.z <= 90)
                    {
                        reader[i].m_PoolOrder.image.flipY = false;
                    }
                    else if (reader[i].m_PoolOrder.transform.eulerAngles.z > 90 && reader[i].m_PoolOrder.transform.eulerAngles.z <= 270)
                    {
                        reader[i].m_PoolOrder.image.flipY = true;
                    }
                    else
                    {
                        reader[i].m_PoolOrder.image.flipY = false;
                    }
                }
            }
        }

        /// <summary>
        /// Builds an arrow parented under the target's transform and records it. A null target, or
        /// one that already has an arrow, is ignored.
        /// </summary>
        public static void AddArrow(PlayerControl targetPlayer)
        {
            if (targetPlayer != null)
            {
                for (int i = 0; i < reader.Count; i++)
                {
                    if (reader[i].m_WatcherOrder != null && reader[i].m_WatcherOrder.PlayerId == targetPlayer.PlayerId)
                    {
                        return;
                    }
                }

                GameObject go = new GameObject("InformantArrowParent");
                go.transform.SetParent(targetPlayer.transform, false);

                GameObject go1 = new GameObject("InformantArrow");
                go1.transform.SetParent(go.transform, false);

                ArrowBehaviour arrow = go1.AddComponent<ArrowBehaviour>();
                SpriteRenderer renderer = go1.AddComponent<SpriteRenderer>();

                arrow.image = renderer;
                // Layer 5 is Unity's built-in UI layer.
                go1.layer = 5;
                renderer.sprite = ParserTokenModel._Template[Reponse.CaretRightOutline];
                renderer.sortingOrder = -5;
                // Starts from the target player's material and then sets both colour slots to the
                // same colour.
                renderer.material = targetPlayer.GetPlayerRenderer().material;
                renderer.material.SetColor("_BackColor", AuthenticationParserProperty._Printer);
                renderer.material.SetColor("_BodyColor", AuthenticationParserProperty._Printer);
                renderer.flipX = true;

                reader.Add(new IndexerTaskStruct()
                {
                    m_WatcherOrder = targetPlayer,
                    m_PoolOrder = arrow
                });
            }
        }

        /// <summary>
        /// When the setting is on, recolours the names of every player whose role entry has
        /// _ProcInitializer set. The colour is also stored in Producer.exception.
        /// </summary>
        public static void RevealCrewmates()
        {
            if (WorkerClass.GetBoolFromReference(BaseInitializer.SeeCrewmatesAfterTasks))
            {
                var sorters = AttrClass.candidate.Keys.ToList();
                for (int i = 0; i < sorters.Count; i++)
                {
                    var info = AttrClass.candidate[sorters[i]];

                    // Roles with this flag off are skipped entirely.
                    if (info.m_TaskOrder._ProcInitializer)
                    {
                        for (int j = 0; j < info.m_RegistryOrder.Count; j++)
                        {
                            var player = info.m_RegistryOrder[j].GetPlayerById();
                            if (player != null)
                            {
                                player.nameText.Color = info.m_TaskOrder.attrInitializer;
                                // If the player has no entry yet, AddOriginalLook runs first, and
                                // the colour is then written to the entry.
                                if (Producer.exception.ContainsKey(player.PlayerId))
                                    Producer.exception[player.PlayerId]._BroadcasterOrder = info.m_TaskOrder.attrInitializer;
                                else
                                {
                                    Producer.AddOriginalLook(player);
                                    Producer.exception[player.PlayerId]._BroadcasterOrder = info.m_TaskOrder.attrInitializer;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Assumes AttrClass.candidate holds the arsonist key; the indexer throws
        /// KeyNotFoundException when it is absent.
        /// </summary>
        public static void RevealArsonist()
        {
            if (WorkerClass.GetBoolFromReference(BaseInitializer.SeeArsonistAfterTasks))
            {
                for (int i = 0; i < AttrClass.candidate[IgnoreDelimiterBehavior.EmotionsArsonist].m_RegistryOrder.Count; i++)
                {
                    var player = AttrClass.candidate[IgnoreDelimiterBehavior.EmotionsArsonist].m_RegistryOrder[i].GetPlayerById();
                    if (player != null)
                    {
                        player.nameText.Color = AttrClass.candidate[IgnoreDelimiterBehavior.EmotionsArsonist].m_TaskOrder.attrInitializer;
                        if (Producer.exception.ContainsKey(player.PlayerId))
                            Producer.exception[player.PlayerId]._BroadcasterOrder = AttrClass.candidate[IgnoreDelimiterBehavior.EmotionsArsonist].m_TaskOrder.attrInitializer;
                        else
                        {
                            Producer.AddOriginalLook(player);
                            Producer.exception[player.PlayerId]._BroadcasterOrder = AttrClass.candidate[IgnoreDelimiterBehavior.EmotionsArsonist].m_TaskOrder.attrInitializer;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same rules as RevealArsonist, applied to the jester entry.
        /// </summary>
        public static void RevealJester()
        {
            if (WorkerClass.GetBoolFromReference(BaseInitializer.SeeJesterAfterTasks))
            {
                for (int i = 0; i < AttrClass.candidate[IgnoreDelimiterBehavior.EmotionsJester].m_RegistryOrder.Count; i++)
                {
                    var player = AttrClass.candidate[IgnoreDelimiterBehavior.EmotionsJester].m_RegistryOrder[i].GetPlayerById();
                    if (player != null)
                    {
                        player.nameText.Color = AttrClass.candidate[IgnoreDelimiterBehavior.EmotionsJester].m_TaskOrder.attrInitializer;
                        if (Producer.exception.ContainsKey(player.PlayerId))
                            Producer.exception[player.PlayerId]._BroadcasterOrder = AttrClass.candidate[IgnoreDelimiterBehavior.EmotionsJester].m_TaskOrder.attrInitializer;
                        else
                        {
                            Producer.AddOriginalLook(player);
                            Producer.exception[player.PlayerId]._BroadcasterOrder = AttrClass.candidate[IgnoreDelimiterBehavior.EmotionsJester].m_TaskOrder.attrInitializer;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adding a player twice has no effect, because the key check keeps one entry per PlayerId.
        /// </summary>
        public static void AddRevealedInformant(PlayerControl refPlayer)
        {
            if (!_Tokenizer.ContainsKey(refPlayer.PlayerId))
                _Tokenizer.Add(refPlayer.PlayerId, refPlayer);
        }

        /// <summary>
        /// Fires once the remaining task count is at or below the configured threshold. With a
        /// threshold of 2, calls with 2, 1 or 0 remaining qualify. Players already in _Tokenizer
        /// are skipped.
        /// </summary>
        public static void RevealInformant(PlayerControl refPlayer, int remainingTasks)
        {
            if (WorkerClass.GetBoolFromReference(BaseInitializer.ImpostorNotified))
            {
                if (!_Tokenizer.ContainsKey(refPlayer.PlayerId)
                    && remainingTasks <= WorkerClass.GetValueFromReference(BaseInitializer.TasksLeftWhenImpostorsNotified))
                {
                    RevealInformantProcess(refPlayer);
                }
            }
        }

        /// <summary>
        /// Behaviour depends on who is looking. The informant sees a notice about themselves. An
        /// impostor sees the informant's name recoloured, gets a notice, starts tracking that
        /// player, and may get an arrow. Any other client does nothing.
        /// </summary>
        private static void RevealInformantProcess(PlayerControl refPlayer)
        {
            if (refPlayer.PlayerId == PlayerControl.LocalPlayer.PlayerId)
            {
                bool add = true;
                // A task with Id 998 already present means the notice was shown, so it is not
                // added a second time.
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
                    // Inserting at index 0 places the notice at the top of the task list.
                    refPlayer.myTasks.Insert(0, textTask);
                }
            }
            else
            {
                if (PlayerControl.LocalPlayer.IsImpostor())
                {
                    refPlayer.nameText.Color = AttrClass.candidate[IgnoreDelimiterBehavior.MiscInformant].m_TaskOrder.attrInitializer;
                    if (Producer.exception.ContainsKey(refPlayer.PlayerId))
                        Producer.exception[refPlayer.PlayerId]._BroadcasterOrder = AttrClass.candidate[IgnoreDelimiterBehavior.MiscInformant].m_TaskOrder.attrInitializer;
                    else
                    {
                        Producer.AddOriginalLook(refPlayer);
                        Producer.exception[refPlayer.PlayerId]._BroadcasterOrder = AttrClass.candidate[IgnoreDelimiterBehavior.MiscInformant].m_TaskOrder.attrInitializer;
                    }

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
                    // _Tokenizer, so later calls are not skipped by RevealInformant's key check.
                    AddRevealedInformant(refPlayer);

                    if (WorkerClass.GetBoolFromReference(BaseInitializer.ShowInformantArrows))
                        AddArrow(refPlayer);
                }
            }
        }

        /// <summary>
        /// Recolours every impostor's name, adds the 997 notice once, and adds arrows to impostors
        /// when arrows are enabled.
        /// </summary>
        public static void RevealImpostors()
        {
            for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
            {
                if (PlayerControl.AllPlayerControls[i].PlayerDataNotNull() && PlayerControl.AllPlayerControls[i].IsImpostor())
                {
                    PlayerControl.AllPlayerControls[i].nameText.Color = AttrClass.m_Prototype.attrInitializer;
                    if (Producer.exception.ContainsKey(PlayerControl.AllPlayerControls[i].PlayerId))
                        Producer.exception[PlayerControl.AllPlayerControls[i].PlayerId]._BroadcasterOrder = AttrClass.m_Prototype.attrInitializer;
                    else
                    {
                        Producer.AddOriginalLook(PlayerControl.AllPlayerControls[i]);
                        Producer.exception[PlayerControl.AllPlayerControls[i].PlayerId]._BroadcasterOrder = AttrClass.m_Prototype.attrInitializer;
                    }

                    if (PlayerControl.LocalPlayer != null && PlayerControl.LocalPlayer.myTasks != null)
                    {
                        bool add = false;
                        // Looks for an existing 997 notice and stops at the first one found.
                        for (int j = 0; j < PlayerControl.LocalPlayer.myTasks.Count; j++)
                        {
                            if (PlayerControl.LocalPlayer.myTasks[j].Id == 997)
                            {
                                add = true;
                                break;
                            }
                        }

                        if (!add)
                        {
                            ImportantTextTask textTask = new GameObject("InformantInformedText").AddComponent<ImportantTextTask>();
                            textTask.GJAPPOMNAIO(997u);
                            textTask.transform.SetParent(PlayerControl.LocalPlayer.transform, false);
                            textTask.Text = "[FF0000FF]线索被揭露了!\n[FFFFFFFF]";
                            PlayerControl.LocalPlayer.myTasks.Insert(0, textTask);
                        }
                    }

                    if (WorkerClass.GetBoolFromReference(BaseInitializer.ShowInformantArrows))
                        AddArrow(PlayerControl.AllPlayerControls[i]);
                }
            }

            // Registering the local player lets Update track their death and revival through the
            // same path.
            AddRevealedInformant(PlayerControl.LocalPlayer);
        }

        /// <summary>
        /// Clears all three collections together so the counts compared in Update stay consistent.
        /// </summary>
        public static void Reset()
        {
            _Tokenizer.Clear();
            _Strategy.Clear();
            reader.Clear();
        }

        public class IndexerTaskStruct
        {
            public PlayerControl m_WatcherOrder;
            public ArrowBehaviour m_PoolOrder;
        }
    }
}
