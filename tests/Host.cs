using System.Collections.Generic;
using System.Linq;
using Hazel;
using TownOfImpostors.Classes;
using TownOfImpostors.Consumers;
using TownOfImpostors.Example;
using TownOfImpostors.Exporters;
using TownOfImpostors.Writers;
using UnityEngine;
using Xunit;

// The plug-in and the stand-ins keep their state in statics, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TownOfImpostors.Tests
{
    /// <summary>
    /// The host's side of a test match, on top of the example's lobby.
    /// </summary>
    public static class Host
    {
        /// <summary>
        /// A lobby whose host deals no custom role and no lovers, so a test deals its own.
        /// </summary>
        public static void CreateLobby(int players)
        {
            Lobby.Create(players);
            foreach (var role in RoleRegistry.roles.Values) Lobby.SetOption(role.m_ChanceOption, 0);
            Lobby.SetOption(CustomOptionId.LoversModifier, 0);
        }

        /// <summary>
        /// The impostors are dealt, then the given roles and lovers arrive as the host's role RPC
        /// (143) through PlayerControl.HandleRpc, and the match starts.
        /// </summary>
        public static void StartMatch(int[] impostors, Dictionary<RoleId, int[]> roles, params int[] lovers)
        {
            Lobby.DealImpostors(impostors);
            var writer = new MessageWriter();
            foreach (RoleId role in RoleRegistry.roles.Keys)
                writer.WriteBytesAndSize(roles.TryGetValue(role, out int[] ids) ? ids.Select(i => (byte)i).ToArray() : new byte[0]);
            foreach (ModifierId modifier in RoleRegistry.m_Modifiers.Keys)
                writer.WriteBytesAndSize(lovers.Select(i => (byte)i).ToArray());
            Receive(143, writer.ToByteArray());
            Lobby.StartShip();
        }

        public static void StartMatch(int impostor, RoleId role, int player)
            => StartMatch(new[] { impostor }, new Dictionary<RoleId, int[]> { { role, new[] { player } } });

        /// <summary>
        /// Another client's message handed to the local player's RPC handler.
        /// </summary>
        public static void Receive(byte callId, byte[] bytes) => PlayerControl.LocalPlayer.HandleRpc(callId, MessageReader.Get(bytes));

        /// <summary>
        /// The plug-in's messages sent since the given count, as (call id, bytes).
        /// </summary>
        public static List<(byte CallId, byte[] Bytes)> SentSince(int count)
            => AmongUsClient.Instance.SentRpcs.Skip(count).Select(m => (m.CallId, m.Bytes)).ToList();

        public static PlayerControl Player(int index) => Lobby.Players[index];
        public static void Place(int player, float x, float y = 0f) => Player(player).transform.position = new Vector3(x, y, 0f);
        public static void Click(CustomButton button) => Click(button.m_KillButton);
        public static void Click(KillButtonManager button) => button.GetComponent<PassiveButton>().OnClick.Invoke();
        public static bool IsDead(int index) => Lobby.Players[index].JCLEEAHKPKG.FGNJJFABIHJ;
    }
}
