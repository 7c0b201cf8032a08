// Stand-in for InnerNet, the game's client and networked-object layer: the client that sends
// RPCs (kept here so that another client can be handed them) and the networked object base.
using System;
using System.Collections.Generic;
using Hazel;
using UnityEngine;

namespace InnerNet
{
    public class InnerNetObject : MonoBehaviour
    {
        public uint NetId;
    }

    public class InnerNetClient : MonoBehaviour
    {
        public int GameId;
        public int HostId;
        public int ClientId;
        public bool AmHost => HostId == ClientId;

        // Every message sent, in order; a host or test hands each to another client's
        // PlayerControl.HandleRpc(CallId, MessageReader.Get(Bytes)).
        public readonly List<(uint NetId, byte CallId, byte[] Bytes)> SentRpcs = new List<(uint NetId, byte CallId, byte[] Bytes)>();
        private readonly Dictionary<MessageWriter, (uint NetId, byte CallId)> m_Open = new Dictionary<MessageWriter, (uint NetId, byte CallId)>();

        public MessageWriter StartRpcImmediately(uint targetNetId, byte callId, SendOption option, int targetClientId = -1)
        {
            MessageWriter writer = MessageWriter.Get(option);
            m_Open[writer] = (targetNetId, callId);
            return writer;
        }

        public void FinishRpcImmediately(MessageWriter msg)
        {
            if (!m_Open.Remove(msg, out var header)) throw new InvalidOperationException("Message was not started with StartRpcImmediately");
            SentRpcs.Add((header.NetId, header.CallId, msg.ToByteArray()));
        }
    }
}

public class AmongUsClient : InnerNet.InnerNetClient
{
    public static AmongUsClient Instance;
}
