// Stand-in for the game's ship, task, console, meeting, exile, intro and end-of-game classes
// (obfuscated names as the game ships them).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ShipStatus : MonoBehaviour { }
public class Vent : MonoBehaviour { }
public class Console : MonoBehaviour { }
public class SystemConsole : MonoBehaviour { }
public class MapConsole : MonoBehaviour { }
public enum ImageNames { }
public class PlayerTask : MonoBehaviour { }
public class NormalPlayerTask : PlayerTask { }
public class ImportantTextTask : PlayerTask { }
public class Minigame : MonoBehaviour { }
public class RefuelStage : Minigame { }
public class VitalsMinigame : Minigame { }
public class MedScannerBehaviour : MonoBehaviour { }
public class MapRoom : MonoBehaviour { }
public class NoShadowBehaviour : MonoBehaviour { }
public class MeetingHud : InnerNet.InnerNetObject { }
public class PlayerVoteArea : MonoBehaviour { }
public class ExileController : MonoBehaviour { }
public class EndGameManager : DestroyableSingleton<EndGameManager> { }
public class WinningPlayerData { }
public static class TempData { }
public class IntroCutscene : MonoBehaviour { public class MDIMNFHLFBN { } }
public class OverlayKillAnimation : MonoBehaviour { }
public class KillAnimation { }
// GameOverReason
public enum JBJHCLOILBF { }
// PhysicsHelpers
public static class IEPBCHBGDOA { }
