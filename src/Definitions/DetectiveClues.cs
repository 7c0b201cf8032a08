/*
 * Static clue data for one match, cleared by Reset. Deaths are stored per player id with a UTC
 * time that GetReportMessage turns into whole seconds. Each killer gets a countdown that
 * DetectiveUpdate lowers every frame and that makes its footprints bloody while it runs.
 * DetectiveUpdate runs the countdowns on every client, but it lays and fades footprints only when
 * the local player is a detective. Each player's prints are spaced by distance and fade to zero
 * alpha over FootprintDuration.
 */
using System;
using System.Collections.Generic;
using TownOfImpostors.Classes;
using TownOfImpostors.Composer;
using TownOfImpostors.Models;
using TownOfImpostors.Properties;
using TownOfImpostors.Roles;
using TownOfImpostors.Shared;
using TownOfImpostors.Writers;
using UnityEngine;
using Object = UnityEngine.Object;

namespace TownOfImpostors.Definitions
{
    /// <summary>
    /// The detective's clues: a record of every death for the report message, footprints that
    /// living players leave behind them, and the bloody prints of recent killers. Footprints are
    /// made and shown only on a detective's client.
    /// </summary>
    public static class DetectiveClues
    {
        public class DeadPlayerRecord
        {
            public PlayerControl m_Player;
            public DateTime m_DeathTime;
            /// <summary>Set once the body has been dragged.</summary>
            public bool m_WasDragged;
        }

        private class Footprint
        {
            public GameObject m_Object;
            public SpriteRenderer m_Renderer;
            public float m_Age;
        }

        /// <summary>
        /// Footprints are spaced by this distance; a player standing still leaves none.
        /// </summary>
        private const float FootprintSpacing = 0.35f;

        /// <summary>
        /// Keyed by player id, so a second death record for the same id replaces the first.
        /// </summary>
        public static Dictionary<byte, DeadPlayerRecord> deadPlayers = new Dictionary<byte, DeadPlayerRecord>();
        /// <summary>
        /// Remaining seconds of bloody prints, per killer id.
        /// </summary>
        private static Dictionary<byte, float> m_Killers = new Dictionary<byte, float>();
        /// <summary>
        /// Position of each player's last footprint, used for the spacing test.
        /// </summary>
        private static Dictionary<byte, Vector3> m_LastPrint = new Dictionary<byte, Vector3>();
        private static List<Footprint> m_Footprints = new List<Footprint>();

        public static void AddDeadPlayer(PlayerControl player)
        {
            deadPlayers[player.PlayerId] = new DeadPlayerRecord { m_Player = player, m_DeathTime = DateTime.UtcNow };
        }

        public static void AddKiller(PlayerControl killer)
        {
            // Assigning rather than adding means a second kill restarts the full
            // BloodyPrintsDuration instead of extending it.
            m_Killers[killer.PlayerId] = CustomOptionId.BloodyPrintsDuration.GetValueFromReference();
        }

        /// <summary>
        /// "Body report: X died N seconds ago"; with ExtraInformationOnReport it also tells whether
        /// the body was dragged.
        /// </summary>
        public static string GetReportMessage(DeadPlayerRecord record)
        {
            // The cast truncates, so 12.9 seconds reads as 12.
            int seconds = (int)(DateTime.UtcNow - record.m_DeathTime).TotalSeconds;
            string message = $"尸体报告：{record.m_Player.GetPlayerName()} 死于 {seconds} 秒前。";
            if (CustomOptionId.ExtraInformationOnReport.GetBoolFromReference())
                message += record.m_WasDragged ? "尸体曾被拖动。" : "尸体未被移动。";
            return message;
        }

        public static void DetectiveUpdate()
        {
            // The keys are copied into a list so entries can be changed and removed while looping.
            // With 0.5 s left and a 0.6 s frame, the value becomes -0.1 and the killer is removed.
            List<byte> killers = new List<byte>(m_Killers.Keys);
            for (int i = 0; i < killers.Count; i++)
            {
                m_Killers[killers[i]] -= Time.deltaTime;
                if (m_Killers[killers[i]] <= 0f) m_Killers.Remove(killers[i]);
            }

            // For non-detectives, only the killer countdowns above run.
            if (!RoleRegistry.IsDetective(PlayerControl.LocalPlayer.PlayerId))
                return;

            for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
            {
                PlayerControl player = PlayerControl.AllPlayerControls[i];
                // Players with null data, dead players, players in vents and the detective leave
                // no prints.
                if (!player.PlayerDataNotNull() || player.IsDead() || player.inVent || player.PlayerId == PlayerControl.LocalPlayer.PlayerId)
                    continue;
                Vector3 position = player.transform.position;
                // A player with no previous print always gets one. Otherwise, with the last print
                // at (0,0), a position of (0.2,0.2) is about 0.28 away, under 0.35, and is
                // skipped; (0.3,0.2) is about 0.36 away and gets a print. Only x and y are
                // compared.
                if (m_LastPrint.TryGetValue(player.PlayerId, out Vector3 last) && Vector2.Distance(last, position) < FootprintSpacing)
                    continue;
                m_LastPrint[player.PlayerId] = position;
                AddFootprint(player, position);
            }

            float duration = CustomOptionId.FootprintDuration.GetValueFromReference();
            // Walking backwards keeps indices valid across RemoveAt. Prints whose object was
            // already destroyed are dropped too. Alpha falls linearly: with a duration of 10 and
            // an age of 2.5, alpha is 0.75.
            for (int i = m_Footprints.Count - 1; i >= 0; i--)
            {
                Footprint footprint = m_Footprints[i];
                footprint.m_Age += Time.deltaTime;
                if (footprint.m_Object == null || footprint.m_Age >= duration)
                {
                    if (footprint.m_Object != null) Object.Destroy(footprint.m_Object);
                    m_Footprints.RemoveAt(i);
                    continue;
                }
                Color color = footprint.m_Renderer.color;
                footprint.m_Renderer.color = new Color(color.r, color.g, color.b, 1f - footprint.m_Age / duration);
            }
        }

        /// <summary>
        /// Prints are grey when anonymous, otherwise in the player's colour, or in the colour of
        /// the player they are disguised as when DisguisedFootprints is on. A killer leaves bloody
        /// prints while its BloodyPrintsDuration lasts.
        /// </summary>
        private static void AddFootprint(PlayerControl player, Vector3 position)
        {
            bool bloody = m_Killers.ContainsKey(player.PlayerId);
            GameObject print = new GameObject(bloody ? "Bloodprint" : "Footprint");
            print.transform.position = position;
            SpriteRenderer renderer = print.AddComponent<SpriteRenderer>();
            renderer.sprite = CustomSprites._Sprites[bloody ? SpriteName.Bloodprint : SpriteName.Footprint];

            // The disguise is used only if its id resolves to a player; otherwise the real
            // player's colour is used.
            PlayerControl look = player;
            if (CustomOptionId.DisguisedFootprints.GetBoolFromReference() && DisguiseState._DisguisedAs.TryGetValue(player.PlayerId, out byte lookId))
                look = lookId.GetPlayerById() ?? player;
            // Bloody prints get no colour here, so they keep the renderer's default white tint.
            if (!bloody)
                renderer.color = CustomOptionId.AnonymousFootprints.GetBoolFromReference()
                    ? CommsAnonymity._AnonymousGrey
                    : (Color)GameValues.GetPlayerColors()[look.GetColorId()];
            m_Footprints.Add(new Footprint { m_Object = print, m_Renderer = renderer });
        }

        public static void RemoveAllFootprints()
        {
            for (int i = 0; i < m_Footprints.Count; i++)
                if (m_Footprints[i].m_Object != null) Object.Destroy(m_Footprints[i].m_Object);
            m_Footprints.Clear();
            m_LastPrint.Clear();
        }

        public static void Reset()
        {
            // Clears footprints and last positions along with death records and killer timers.
            RemoveAllFootprints();
            deadPlayers.Clear();
            m_Killers.Clear();
        }
    }
}
