// Stand-in for the game's HUD, lobby, options-menu, text, translation and chat classes
// (obfuscated names as the game ships them).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HudManager : DestroyableSingleton<HudManager> { }
public class KillButtonManager : MonoBehaviour { }
public class PingTracker : MonoBehaviour { }
public class VersionShower : MonoBehaviour { }
public class GameStartManager : DestroyableSingleton<GameStartManager> { }
public class TextBox : MonoBehaviour { }
public class TextRenderer : MonoBehaviour { }
public class LobbyBehaviour : InnerNet.InnerNetObject { }
public class GameOptionsMenu : MonoBehaviour { }
public class GameSettingMenu : MonoBehaviour { }
public class OptionBehaviour : MonoBehaviour { }
public class NumberOption : OptionBehaviour { }
public class ToggleOption : OptionBehaviour { }
public class CustomPlayerMenu : MonoBehaviour { }
public class TranslationController : DestroyableSingleton<TranslationController> { }
public enum StringNames { }
// GameOptionsData
public class IGDMNKLDEPI { }
public class ChatController : MonoBehaviour { }
public class Scroller : MonoBehaviour { }
public class ButtonBehavior : MonoBehaviour { }
public class PassiveButton : MonoBehaviour { }
public class AspectPosition : MonoBehaviour { }
public class ArrowBehaviour : MonoBehaviour { }
// GameCode
public static class GANMLJCDGFH { }
