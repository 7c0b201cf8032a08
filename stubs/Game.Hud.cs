// Stand-in for the game's HUD, lobby, options-menu, text, translation and chat classes
// (obfuscated names as the game ships them). Components build the sub-objects their prefab holds
// in OnAdded; the game options (IGDMNKLDEPI) really write and read their bytes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Hazel;
using UnhollowerBaseLib;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class HudManager : DestroyableSingleton<HudManager>
{
    public KillButtonManager KillButton;
    public ReportButtonManager ReportButton;
    public MeshRenderer ShadowQuad;
    public ChatController Chat;
    public TextRenderer GameSettings;
    public RoomTracker roomTracker;

    // The HUD prefab's children that the plug-in reads or finds by name.
    internal override void OnAdded()
    {
        base.OnAdded();
        KillButton = AddChild<KillButtonManager>("KillButton");
        ReportButton = AddChild<ReportButtonManager>("ReportButton");
        ShadowQuad = AddChild<MeshRenderer>("ShadowQuad");
        Chat = AddChild<ChatController>("ChatUi");
        GameSettings = AddChild<TextRenderer>("GameSettings");
        roomTracker = AddChild<RoomTracker>("RoomTracker");
        AddChild<PingTracker>("PingTracker");
        AddChild<PassiveButton>("MenuButton");
    }

    public void Start()
    {
        KillButton.SetTarget(null);
        KillButton.SetCoolDown(0f, 1f);
    }

    public void Update()
    {
        // The ship's shadow covers the view of a living local player only; ghosts see everything.
        // The kill button is shown to living impostors only.
        PlayerControl local = PlayerControl.LocalPlayer;
        if (local == null || local.JCLEEAHKPKG == null) return;
        ShadowQuad.gameObject.SetActive(!local.JCLEEAHKPKG.FGNJJFABIHJ);
        KillButton.gameObject.SetActive(local.JCLEEAHKPKG.CIDDOFDJHJH && !local.JCLEEAHKPKG.FGNJJFABIHJ);
    }
}

// The room the local player is in (null in a hallway); the host sets it as the player moves.
public class RoomTracker : MonoBehaviour
{
    public PlainShipRoom LastRoom;
}

public class PlainShipRoom : MonoBehaviour
{
    public SystemTypes RoomId;
}

public enum SystemTypes : byte { MedBay = 10, Laboratory = 21, Medical = 46 }

public class KillButtonManager : MonoBehaviour
{
    public SpriteRenderer renderer;
    public TextRenderer TimerText;
    public PlayerControl CurrentTarget;
    public bool isCoolingDown;

    internal override void OnAdded()
    {
        base.OnAdded();
        renderer = GetComponent<SpriteRenderer>() ?? gameObject.AddComponent<SpriteRenderer>();
        TimerText = AddChild<TextRenderer>("TimerText");
        gameObject.AddComponent<PassiveButton>().OnClick.AddListener((Action)PerformKill);
    }

    public void PerformKill()
    {
        PlayerControl local = PlayerControl.LocalPlayer;
        if (!isActiveAndEnabled || CurrentTarget == null || isCoolingDown || local == null || local.JCLEEAHKPKG == null || local.JCLEEAHKPKG.FGNJJFABIHJ) return;
        local.MurderPlayer(CurrentTarget);
        SetTarget(null);
    }

    public void SetTarget(PlayerControl target)
    {
        CurrentTarget = target;
        renderer.color = target != null ? Color.white : new Color(1f, 1f, 1f, 0.3f);
        renderer.material.SetFloat("_Desat", target != null ? 0f : 1f);
    }

    public void SetCoolDown(float timer, float maxTimer)
    {
        float percent = maxTimer > 0f ? Mathf.Clamp01(timer / maxTimer) : 0f;
        renderer.material.SetFloat("_Percent", percent);
        isCoolingDown = percent > 0f;
        TimerText.gameObject.SetActive(isCoolingDown);
        if (isCoolingDown) TimerText.Text = Mathf.CeilToInt(timer).ToString();
    }
}

public class ReportButtonManager : MonoBehaviour
{
    public SpriteRenderer renderer;

    internal override void OnAdded()
    {
        base.OnAdded();
        renderer = GetComponent<SpriteRenderer>() ?? gameObject.AddComponent<SpriteRenderer>();
    }

    public void SetActive(bool isActive)
    {
        renderer.color = isActive ? Color.white : new Color(1f, 1f, 1f, 0.3f);
        renderer.material.SetFloat("_Desat", isActive ? 0f : 1f);
    }
}

public class PingTracker : MonoBehaviour
{
    public TextRenderer text;

    internal override void OnAdded()
    {
        base.OnAdded();
        text = GetComponent<TextRenderer>() ?? gameObject.AddComponent<TextRenderer>();
        if (GetComponent<AspectPosition>() == null) gameObject.AddComponent<AspectPosition>();
    }

    // No network here, so the ping is 0; the line is rewritten every frame as in the game.
    public void Update() => text.Text = "Ping: 0 ms";
}

public class VersionShower : MonoBehaviour
{
    public TextRenderer text;

    internal override void OnAdded()
    {
        base.OnAdded();
        text = GetComponent<TextRenderer>() ?? gameObject.AddComponent<TextRenderer>();
    }

    public void Start() => text.Text = "v2020.9.22s";
}

public class GameStartManager : DestroyableSingleton<GameStartManager>
{
    public TextRenderer GameRoomName;

    internal override void OnAdded()
    {
        base.OnAdded();
        GameRoomName = AddChild<TextRenderer>("GameRoomName");
    }

    public void Start()
    {
        if (AmongUsClient.Instance != null) GameRoomName.Text = GANMLJCDGFH.LKMOFAMKMGE(AmongUsClient.Instance.GameId);
    }
}

public class TextBox : MonoBehaviour
{
    public string text = "";
    public TextRenderer outputText;

    internal override void OnAdded()
    {
        base.OnAdded();
        outputText = AddChild<TextRenderer>("Text");
    }

    public void SetText(string input, string inputCompo = "")
    {
        text = input ?? "";
        outputText.Text = text + inputCompo;
    }
}

public class FontData { }

public class TextRenderer : MonoBehaviour
{
    public string Text = "";
    public Color Color = Color.white;
    public float scale = 1f;
    public bool scaleToFit;
    public float maxWidth;
    public bool Centered;
    public FontData FontData = new FontData();

    // A text draws through the MeshRenderer on its object.
    internal override void OnAdded()
    {
        base.OnAdded();
        if (GetComponent<MeshRenderer>() == null) gameObject.AddComponent<MeshRenderer>();
    }

    public void RefreshMesh() { }
}

public class LobbyBehaviour : InnerNet.InnerNetObject
{
    public void Start()
    {
        HudManager hud = FindObjectOfType<HudManager>();
        if (hud != null) hud.GameSettings.gameObject.SetActive(true);
    }

    // The lobby shows the game's settings summary in the HUD.
    public void FixedUpdate()
    {
        HudManager hud = FindObjectOfType<HudManager>();
        if (hud != null && PlayerControl.GameOptions != null)
            hud.GameSettings.Text = PlayerControl.GameOptions.PGDIEOCAHEK(PlayerControl.AllPlayerControls.Count);
    }
}

// A struct, so a cloned option row gets its own range (Unity copies serialized fields on clone).
public struct FloatRange
{
    public float min, max;
    public FloatRange(float min, float max) { this.min = min; this.max = max; }
}

public class GameOptionsMenu : MonoBehaviour
{
    // Children: the option rows.
    public Il2CppReferenceArray<OptionBehaviour> IGFJIPMAJHF = new OptionBehaviour[0];

    // The menu prefab's rows that the plug-in clones: two number rows (133, 140) and a toggle (275).
    internal override void OnAdded()
    {
        base.OnAdded();
        foreach (int title in new[] { 133, 140, 275 })
        {
            var row = new GameObject("Option" + title);
            row.transform.SetParent(transform, false);
            OptionBehaviour option = title == 275 ? row.AddComponent<ToggleOption>() : (OptionBehaviour)row.AddComponent<NumberOption>();
            option.Title = (StringNames)title;
        }
    }

    public void Start() => IGFJIPMAJHF = GetComponentsInChildren<OptionBehaviour>();

    public void Update()
    {
        foreach (OptionBehaviour option in IGFJIPMAJHF)
            if (option is NumberOption number && number.ValueText != null) number.ValueText.Text = number.Value.ToString(number.FormatString);
    }
}

public class GameSettingMenu : MonoBehaviour
{
    public Transform[] HideForOnline = new Transform[0];

    public void OnEnable()
    {
        foreach (Transform hidden in HideForOnline) hidden.gameObject.SetActive(false);
    }
}

public class OptionBehaviour : MonoBehaviour
{
    public StringNames Title;
    public Il2CppSystem.Action<OptionBehaviour> OnValueChanged;

    public virtual int GetInt() => 0;
    public virtual bool GetBool() => false;

    // The row's title through the translation table when one exists.
    protected string TitleString()
    {
        TranslationController translation = FindObjectOfType<TranslationController>();
        return translation != null ? translation.GetString(Title) : Title.ToString();
    }
}

public class NumberOption : OptionBehaviour
{
    public TextRenderer TitleText;
    public TextRenderer ValueText;
    public float Value;
    public FloatRange ValidRange = new FloatRange(0f, 10f);
    public float Increment = 1f;
    public string FormatString = "0";

    // Children as in the prefab: title, value, minus and plus buttons.
    internal override void OnAdded()
    {
        base.OnAdded();
        TitleText = AddChild<TextRenderer>("Title_TMP");
        ValueText = AddChild<TextRenderer>("Value_TMP");
        AddChild<PassiveButton>("MinusButton");
        AddChild<PassiveButton>("PlusButton");
    }

    public void OnEnable()
    {
        TitleText.Text = TitleString();
        ValueText.Text = Value.ToString(FormatString);
        enabled = true;
    }

    public override int GetInt() => (int)Value;
}

public class ToggleOption : OptionBehaviour
{
    public TextRenderer TitleText;
    public SpriteRenderer CheckMark;

    // Children as in the prefab: title, check box with its mark, background; the row is the button.
    internal override void OnAdded()
    {
        base.OnAdded();
        TitleText = AddChild<TextRenderer>("Title_TMP");
        CheckMark = AddChild<SpriteRenderer>("CheckBox");
        CheckMark.enabled = false;
        AddChild<SpriteRenderer>("Background");
        gameObject.AddComponent<PassiveButton>();
        gameObject.AddComponent<BoxCollider2D>();
    }

    public void OnEnable()
    {
        TitleText.Text = TitleString();
        enabled = true;
    }

    public override bool GetBool() => CheckMark.enabled;
}

public class CustomPlayerMenu : MonoBehaviour
{
    internal override void OnAdded()
    {
        base.OnAdded();
        var background = new GameObject("Background");
        background.transform.SetParent(transform, false);
        background.AddComponent<PassiveButton>();
    }

    // A click on the background closes the menu.
    public void Start() => transform.FindChild("Background")?.GetComponent<PassiveButton>().OnClick.AddListener((Action)(() => Destroy(gameObject)));
}

public class TranslationController : DestroyableSingleton<TranslationController>
{
    // No translation tables here: an id reads as its name.
    public string GetString(StringNames id, Il2CppReferenceArray<Il2CppSystem.Object> parts = null) => id.ToString();

    public string GetStringWithDefault(StringNames id, string defaultStr, Il2CppReferenceArray<Il2CppSystem.Object> parts = null)
        => Enum.IsDefined(typeof(StringNames), id) ? GetString(id, parts) : defaultStr;
}

public enum StringNames
{
    ImpostorsRemainS = 201, ImpostorsRemainP = 202, TasksRemainingPlayer = 203, TaskCompletePlayer = 204,
}

// GameOptionsData
public class IGDMNKLDEPI
{
    // KillDistances
    public static readonly float[] FECFGOOCIJL = { 1f, 1.8f, 2.5f };

    public byte MapId;
    // CrewLightMod
    public float OJCJDCMDKKC = 1f;
    // KillCooldown
    public float ELBDIKIOHHH = 15f;
    // KillDistance (index into FECFGOOCIJL)
    public int MLLMFMOMIAC = 1;

    // ToHudString: the settings summary shown in the lobby.
    public string PGDIEOCAHEK(int numPlayers)
    {
        var sb = new StringBuilder();
        sb.AppendLine("Map: " + MapId);
        sb.AppendLine("Players: " + numPlayers);
        sb.AppendLine("Crewmate Vision: " + OJCJDCMDKKC + "x");
        sb.AppendLine("Kill Cooldown: " + ELBDIKIOHHH + "s");
        sb.AppendLine("Kill Distance: " + new[] { "Short", "Normal", "Long" }[MLLMFMOMIAC]);
        return sb.ToString();
    }

    // Serialize: a version byte, then the options.
    public void BKHEOGPCJNC(Il2CppSystem.IO.BinaryWriter writer, byte version)
    {
        writer.Write(version);
        writer.Write(MapId);
        writer.Write(OJCJDCMDKKC);
        writer.Write(ELBDIKIOHHH);
        writer.Write((byte)MLLMFMOMIAC);
    }

    // Deserialize, from a stream and from a network message; each reads what BKHEOGPCJNC wrote.
    public static IGDMNKLDEPI BBEAAOOCKOP(Il2CppSystem.IO.BinaryReader reader)
    {
        reader.ReadByte();
        return new IGDMNKLDEPI { MapId = reader.ReadByte(), OJCJDCMDKKC = reader.ReadSingle(), ELBDIKIOHHH = reader.ReadSingle(), MLLMFMOMIAC = reader.ReadByte() };
    }

    public static IGDMNKLDEPI BBEAAOOCKOP(MessageReader reader)
    {
        reader.ReadByte();
        return new IGDMNKLDEPI { MapId = reader.ReadByte(), OJCJDCMDKKC = reader.ReadSingle(), ELBDIKIOHHH = reader.ReadSingle(), MLLMFMOMIAC = reader.ReadByte() };
    }
}

public class ChatController : MonoBehaviour
{
    public TextBox TextArea;
    public GameObject TypingArea;
    // TimeSinceLastMessage
    public float NBMAKCGBKEH = 3f;
    // The chat lines shown to the local player, "name: text".
    public readonly List<string> Lines = new List<string>();

    internal override void OnAdded()
    {
        base.OnAdded();
        TypingArea = new GameObject("TypingArea");
        TypingArea.transform.SetParent(transform, false);
        var textArea = new GameObject("TextArea");
        textArea.transform.SetParent(TypingArea.transform, false);
        TextArea = textArea.AddComponent<TextBox>();
    }

    public void Awake()
    {
        Lines.Clear();
        NBMAKCGBKEH = 3f;
    }

    public void Update() => NBMAKCGBKEH += Time.deltaTime;

    public void SetVisible(bool visible) => gameObject.SetActive(visible);

    // A dead player's line is shown to dead players only.
    public void AddChat(PlayerControl sourcePlayer, string chatText)
    {
        PlayerControl local = PlayerControl.LocalPlayer;
        if (sourcePlayer == null || local == null) return;
        if (sourcePlayer.JCLEEAHKPKG != null && sourcePlayer.JCLEEAHKPKG.FGNJJFABIHJ && local.JCLEEAHKPKG != null && !local.JCLEEAHKPKG.FGNJJFABIHJ) return;
        Lines.Add((sourcePlayer.JCLEEAHKPKG?.JCLLONBMJCP ?? sourcePlayer.name) + ": " + chatText);
    }

    // Sends the typed line as the game's chat RPC (13) and shows it locally; at most one line
    // every 3 seconds.
    public void SendChat()
    {
        PlayerControl local = PlayerControl.LocalPlayer;
        if (NBMAKCGBKEH < 3f || local == null || string.IsNullOrWhiteSpace(TextArea.text)) return;
        string chatText = TextArea.text;
        if (AmongUsClient.Instance != null)
        {
            MessageWriter writer = AmongUsClient.Instance.StartRpcImmediately(local.NetId, 13, SendOption.Reliable);
            writer.Write(chatText);
            AmongUsClient.Instance.FinishRpcImmediately(writer);
        }
        AddChat(local, chatText);
        TextArea.SetText("");
        NBMAKCGBKEH = 0f;
    }
}

public class Scroller : MonoBehaviour
{
    public Transform Inner;
    public FloatRange YBounds;

    internal override void OnAdded()
    {
        base.OnAdded();
        Inner = new GameObject("Inner").transform;
        Inner.SetParent(transform, false);
    }
}

public class ButtonBehavior : MonoBehaviour
{
    public Button.ButtonClickedEvent OnClick = new Button.ButtonClickedEvent();

    // The game registers the button with its click handler here; a click is OnClick.Invoke().
    public void OnEnable() => enabled = true;
}

public class PassiveButton : MonoBehaviour
{
    public Button.ButtonClickedEvent OnClick = new Button.ButtonClickedEvent();
    public UnityEvent OnMouseOver = new UnityEvent();
    public UnityEvent OnMouseOut = new UnityEvent();
}

public class AspectPosition : MonoBehaviour
{
    // EdgeAlignments; both names are the bottom-left corner.
    public enum FMKHPBKCONH { LeftBottom = 6, BottomLeft = LeftBottom }

    public FMKHPBKCONH Alignment = FMKHPBKCONH.LeftBottom;
    public Vector3 DistanceFromEdge;

    // Places the object at DistanceFromEdge from the screen's bottom-left corner (16:9 view).
    public void AdjustPosition()
    {
        float halfHeight = Camera.main != null ? Camera.main.orthographicSize : 3f;
        transform.localPosition = new Vector3(-halfHeight * 16f / 9f + DistanceFromEdge.x, -halfHeight + DistanceFromEdge.y, DistanceFromEdge.z);
    }
}

public class ArrowBehaviour : MonoBehaviour
{
    public SpriteRenderer image;
    public Vector3 target;

    // Turns the arrow from its parent's position toward the target.
    public void Update()
    {
        Vector3 from = transform.parent != null ? transform.parent.position : transform.position;
        Vector3 direction = target - from;
        transform.eulerAngles = new Vector3(0f, 0f, Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg);
    }
}

// GameCode
public static class GANMLJCDGFH
{
    private const string V2 = "QWXRTYLPESDFGHUJKZOCVBINMA";

    // IntToGameName: ids below -1 are six-letter (v2) codes, others four ASCII letters (v1).
    public static string LKMOFAMKMGE(int gameId)
    {
        if (gameId >= -1) return Encoding.ASCII.GetString(BitConverter.GetBytes(gameId));
        int low = gameId & 0x3FF, high = (gameId >> 10) & 0xFFFFF;
        return new string(new[] { V2[low % 26], V2[low / 26 % 26], V2[high % 26], V2[high / 26 % 26], V2[high / 676 % 26], V2[high / 17576 % 26] });
    }
}
