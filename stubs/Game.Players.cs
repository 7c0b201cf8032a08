// Stand-in for the game's player, player-data and cosmetics classes (obfuscated names as the game
// ships them): PlayerControl, GameData and its player info, bodies, pets, hats, skins, palette.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class DestroyableSingleton<T> : MonoBehaviour where T : MonoBehaviour { }
public class PlayerControl : InnerNet.InnerNetObject { public class BMAHBGFMEGD { } }
public class PlayerPhysics : MonoBehaviour { }
public class GameData : InnerNet.InnerNetObject { public class OFKOJOKOOAK { } }
public class DeadBody : MonoBehaviour { }
public class PetBehaviour : MonoBehaviour { }
public class HatBehaviour : ScriptableObject { }
public class HatManager : DestroyableSingleton<HatManager> { }
public class SkinLayer : MonoBehaviour { }
public class SoundManager : DestroyableSingleton<SoundManager> { }
public class FollowerCamera : MonoBehaviour { }
// DeathReason
public enum KAPJFCMEBJE { Exile = 0, Kill = 1, Disconnect = 2 }
// TaskTypes
public enum CBFIAGIGOFA { }
// Palette
public static class GLNPIJPGGNJ { }
