// Stand-in for InnerNet, the game's client and networked-object layer: the client that sends
// RPCs (kept here so that another client can be handed them) and the networked object base.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace InnerNet
{
    public class InnerNetObject : MonoBehaviour { }
    public class InnerNetClient : MonoBehaviour { }
}

public class AmongUsClient : InnerNet.InnerNetClient { }
