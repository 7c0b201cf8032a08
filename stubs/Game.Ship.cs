// Stand-in for the game's ship, task, console, meeting, exile, intro and end-of-game classes
// (obfuscated names as the game ships them). Patched methods are kept from inlining so that
// Harmony's patches always run.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnhollowerBaseLib;
using UnityEngine;

public class ShipStatus : MonoBehaviour
{
    public static ShipStatus Instance;
    public bool BeginCalled;
    public float MaxLightRadius = 5f;
    public Il2CppReferenceArray<NormalPlayerTask> NormalTasks = new NormalPlayerTask[0];
    public Il2CppReferenceArray<NormalPlayerTask> LongTasks = new NormalPlayerTask[0];

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Start() => Instance = this;
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnDestroy() { if (Instance == this) Instance = null; }

    // No lights sabotage here: ghosts and impostors see the full radius, the living crew by the light option.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public float CalculateLightRadius(GameData.OFKOJOKOOAK player)
    {
        if (player == null || player.FGNJJFABIHJ || player.CIDDOFDJHJH) return MaxLightRadius;
        return MaxLightRadius * PlayerControl.GameOptions.OJCJDCMDKKC;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool IsGameOverDueToDeath()
    {
        int impostors = CountAlive(true);
        return impostors <= 0 || CountAlive(false) <= impostors;
    }

    // CheckEndCriteria: ends the match by deaths, else by finished tasks.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void NBEBPPBCGLJ()
    {
        int impostors = CountAlive(true);
        if (impostors <= 0) PBKIGLMJEDH((JBJHCLOILBF)0); // HumansByVote
        else if (CountAlive(false) <= impostors) PBKIGLMJEDH((JBJHCLOILBF)3); // ImpostorByKill
        else AFELMHCCKCO();
    }

    // CheckTaskCompletion: the crew wins once the recounted crew tasks are all done.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool AFELMHCCKCO()
    {
        if (GameData.Instance == null) return false;
        GameData.Instance.RecomputeTaskCounts();
        if (GameData.Instance.TotalTasks == 0 || GameData.Instance.CompletedTasks < GameData.Instance.TotalTasks) return false;
        PBKIGLMJEDH((JBJHCLOILBF)1); // HumansByTask
        return true;
    }

    // RpcEndGame: records the reason and the winning side (impostors for reasons 2, 3, 4, 6) for the end screen.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void PBKIGLMJEDH(JBJHCLOILBF endReason)
    {
        int reason = (int)endReason;
        bool impostorsWin = reason == 2 || reason == 3 || reason == 4 || reason == 6;
        TempData.EndGameReason = (GameOverReason)reason;
        TempData.winners = new Il2CppSystem.Collections.Generic.List<WinningPlayerData>(PlayerControl.AllPlayerControls
            .Where(p => p.JCLEEAHKPKG != null && p.JCLEEAHKPKG.CIDDOFDJHJH == impostorsWin).Select(p => new WinningPlayerData(p.JCLEEAHKPKG)));
    }

    private static int CountAlive(bool impostors) => PlayerControl.AllPlayerControls
        .Count(p => p.JCLEEAHKPKG != null && !p.JCLEEAHKPKG.FGNJJFABIHJ && !p.JCLEEAHKPKG.GBPMEHJFECK && p.JCLEEAHKPKG.CIDDOFDJHJH == impostors);
}

public class Vent : MonoBehaviour
{
    public int Id;
    public float UsableDistance = 0.75f;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public float CanUse(GameData.OFKOJOKOOAK pc, out bool canUse, out bool couldUse)
    {
        float distance = float.MaxValue;
        couldUse = canUse = pc.CIDDOFDJHJH && !pc.FGNJJFABIHJ;
        if (canUse)
        {
            distance = Vector2.Distance(pc.HGBCDDFNCAC.GetTruePosition(), transform.position);
            canUse = distance <= UsableDistance;
        }
        return distance;
    }

    // EnterVent / ExitVent: the player goes into the vent and comes out again.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AFIBGDGMNEA(PlayerControl pc) => pc.inVent = true;
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void NFFLCEOEGNF(PlayerControl pc) => pc.inVent = false;
}

// A task console: usable by a player holding an unfinished task of one of its task types.
public class Console : MonoBehaviour
{
    public float usableDistance = 1f;
    public bool AllowImpostor;
    public CBFIAGIGOFA[] TaskTypes = new CBFIAGIGOFA[0];

    [MethodImpl(MethodImplOptions.NoInlining)]
    public float CanUse(GameData.OFKOJOKOOAK pc, out bool canUse, out bool couldUse)
    {
        float distance = float.MaxValue;
        couldUse = canUse = (AllowImpostor || !pc.CIDDOFDJHJH) && FindTask(pc.HGBCDDFNCAC) != null;
        if (canUse)
        {
            distance = Vector2.Distance(pc.HGBCDDFNCAC.GetTruePosition(), transform.position);
            canUse = distance <= usableDistance;
        }
        return distance;
    }

    // Opens the task's minigame in front of the camera.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Use()
    {
        CanUse(PlayerControl.LocalPlayer.JCLEEAHKPKG, out bool canUse, out _);
        PlayerTask task = canUse ? FindTask(PlayerControl.LocalPlayer) : null;
        if (task == null || task.GetMinigamePrefab() == null) return;
        Minigame minigame = Instantiate(task.GetMinigamePrefab(), Camera.main?.transform, false);
        minigame.transform.localPosition = new Vector3(0f, 0f, -50f);
        minigame.Console = this;
        minigame.Begin(task);
    }

    private PlayerTask FindTask(PlayerControl player) => player.myTasks?.FirstOrDefault(t => !t.IsComplete && TaskTypes.Contains(t.TaskType));
}

// A security console (the game's IUsable): its button uses it when the local player is in reach.
public abstract class SecurityConsole : MonoBehaviour
{
    public ImageNames useIcon;
    public float usableDistance = 1f;

    internal override void OnAdded()
    {
        base.OnAdded();
        gameObject.AddComponent<PassiveButton>().OnClick.AddListener((Action)Use);
    }

    public float CanUse(GameData.OFKOJOKOOAK pc, out bool canUse, out bool couldUse)
    {
        float distance = Vector2.Distance(pc.HGBCDDFNCAC.GetTruePosition(), transform.position);
        couldUse = true;
        canUse = distance <= usableDistance;
        return distance;
    }

    public void Use()
    {
        CanUse(PlayerControl.LocalPlayer.JCLEEAHKPKG, out bool canUse, out _);
        if (canUse) Open();
    }

    protected abstract void Open();
}

// Cameras, vitals, door log: the console opens its panel.
public class SystemConsole : SecurityConsole
{
    public Minigame MinigamePrefab;

    protected override void Open()
    {
        if (MinigamePrefab == null) return;
        Minigame minigame = Instantiate(MinigamePrefab, Camera.main?.transform, false);
        minigame.transform.localPosition = new Vector3(0f, 0f, -50f);
        minigame.Begin(null);
    }
}

// The admin table: it opens the map with the room counts.
public class MapConsole : SecurityConsole
{
    protected override void Open()
    {
        if (MapBehaviour.Instance == null) MapBehaviour.Instance = new GameObject("MapBehaviour").AddComponent<MapBehaviour>();
        MapBehaviour.Instance.ShowCountOverlay();
    }
}

// The map that the admin table opens.
public class MapBehaviour : MonoBehaviour
{
    public static MapBehaviour Instance;
    public bool IsOpen => isActiveAndEnabled;
    public void ShowCountOverlay() => gameObject.SetActive(true);
}

public enum ImageNames { UseIcon = 0, CamerasIcon, AdminMapIcon, VitalsIcon, DoorLogsIcon, MiraCctvIcon, FungleSurveillanceIcon, FungleRecordsIcon }

public class PlayerTask : MonoBehaviour
{
    public CBFIAGIGOFA TaskType;
    public bool IsComplete;
    public Minigame MinigamePrefab;
    public uint Id { get; private set; }
    // set_Id / set_Owner
    public void GJAPPOMNAIO(uint id) => Id = id;
    public void IAIHFLJJGNN(PlayerControl owner) { }
    public Minigame GetMinigamePrefab() => MinigamePrefab;
}

public class NormalPlayerTask : PlayerTask
{
    public void Initialize() => IsComplete = false;
}

public class ImportantTextTask : PlayerTask
{
    public string Text;
}

public class Minigame : MonoBehaviour
{
    public Console Console;
    public virtual void Begin(PlayerTask task) { }
    public virtual void Close() => Destroy(gameObject);
}

public class RefuelStage : Minigame
{
    // Set once the engine is full.
    public bool KNAMGBIICAG;
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Close() => base.Close();
}

public class VitalsMinigame : Minigame
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Begin(PlayerTask task) => base.Begin(task);
}

public class MedScannerBehaviour : MonoBehaviour { }

public class MapRoom : MonoBehaviour
{
    // Comms go down: every player is handed the FixComms task, as the ship's comms system does.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SabotageComms()
    {
        foreach (PlayerControl player in PlayerControl.AllPlayerControls)
        {
            if (player.myTasks == null || player.myTasks.Any(t => t.TaskType == CBFIAGIGOFA.FixComms)) continue;
            PlayerTask task = new GameObject("FixComms").AddComponent<PlayerTask>();
            task.TaskType = CBFIAGIGOFA.FixComms;
            task.IAIHFLJJGNN(player);
            task.transform.SetParent(player.transform, false);
            player.myTasks.Add(task);
        }
    }
}

public class NoShadowBehaviour : MonoBehaviour
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void LateUpdate() { }
}

public class MeetingHud : InnerNet.InnerNetObject
{
    public static MeetingHud Instance;
    // playerStates
    public Il2CppReferenceArray<PlayerVoteArea> DHCOPOOJCLN = new PlayerVoteArea[0];

    // Opens the meeting with one vote area per player, named after the player.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Start()
    {
        Instance = this;
        DHCOPOOJCLN = PlayerControl.AllPlayerControls.Where(p => p.JCLEEAHKPKG != null).Select(p =>
        {
            PlayerVoteArea area = AddChild<PlayerVoteArea>("PlayerVoteArea");
            area.NameText.Text = p.JCLEEAHKPKG.JCLLONBMJCP;
            return area;
        }).ToArray();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Update() { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Close()
    {
        Instance = null;
        Destroy(gameObject);
    }

    // The intro overlay is only art.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public System.Collections.IEnumerator CoIntro(GameData.OFKOJOKOOAK reportingPlayer, GameData.OFKOJOKOOAK reportedBody) => Array.Empty<object>().GetEnumerator();
}

public class PlayerVoteArea : MonoBehaviour
{
    public TextRenderer NameText;

    internal override void OnAdded()
    {
        base.OnAdded();
        NameText = AddChild<TextRenderer>("NameText");
    }
}

public class ExileController : MonoBehaviour
{
    public static ExileController Instance;
    // the exiled player
    public GameData.OFKOJOKOOAK KLHCDCKJHKC;
    public string completeString = "";

    // The ejection line: the impostors still in the game, through the translation table.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Begin(GameData.OFKOJOKOOAK exiled, bool tie)
    {
        Instance = this;
        KLHCDCKJHKC = exiled;
        int impostors = PlayerControl.AllPlayerControls.Count(p => p.JCLEEAHKPKG != null && p.JCLEEAHKPKG != exiled
            && p.JCLEEAHKPKG.CIDDOFDJHJH && !p.JCLEEAHKPKG.FGNJJFABIHJ && !p.JCLEEAHKPKG.GBPMEHJFECK);
        TranslationController translation = FindObjectOfType<TranslationController>();
        if (translation != null)
            completeString = translation.GetString(impostors == 1 ? StringNames.ImpostorsRemainS : StringNames.ImpostorsRemainP, new Il2CppReferenceArray<Il2CppSystem.Object>(0));
    }
}

public class EndGameManager : DestroyableSingleton<EndGameManager>
{
    public TextRenderer WinText;
    public SpriteRenderer BackgroundBar;

    internal override void OnAdded()
    {
        base.OnAdded();
        WinText = AddChild<TextRenderer>("WinText");
        BackgroundBar = AddChild<SpriteRenderer>("BackgroundBar");
    }

    // SetEverythingUp: the banner tells the local player whether they are among the winners.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void BIGANIAENKO()
    {
        string me = PlayerControl.LocalPlayer?.JCLEEAHKPKG?.JCLLONBMJCP;
        bool won = TempData.winners.Any(w => w.PlayerName == me);
        Color color = won ? new Color(0f, 0.55f, 1f) : Color.red;
        WinText.Text = won ? "Victory" : "Defeat";
        WinText.Color = color;
        BackgroundBar.material.color = color;
    }
}

public class WinningPlayerData
{
    public string PlayerName;
    public WinningPlayerData(GameData.OFKOJOKOOAK data) { PlayerName = data.JCLLONBMJCP; }
}

public static class TempData
{
    public static Il2CppSystem.Collections.Generic.List<WinningPlayerData> winners = new Il2CppSystem.Collections.Generic.List<WinningPlayerData>();
    public static WinningTeamType WinningTeam;
    public static GameOverReason EndGameReason;
}

public enum WinningTeamType { }
// The end reason as TempData keeps it (same values as JBJHCLOILBF).
public enum GameOverReason { HumansByVote = 0, HumansByTask = 1 }

public class IntroCutscene : MonoBehaviour
{
    public TextRenderer Title;
    public TextRenderer ImpostorText;
    public SpriteRenderer BackgroundBar;

    internal override void OnAdded()
    {
        base.OnAdded();
        Title = AddChild<TextRenderer>("Title");
        ImpostorText = AddChild<TextRenderer>("ImpostorText");
        BackgroundBar = AddChild<SpriteRenderer>("BackgroundBar");
    }

    // The CoBegin coroutine: shows the local player's side; the team shown is yourTeam.
    public class MDIMNFHLFBN : Il2CppSystem.Object, System.Collections.IEnumerator
    {
        public IntroCutscene __4__this;
        public Il2CppSystem.Collections.Generic.List<PlayerControl> yourTeam = new Il2CppSystem.Collections.Generic.List<PlayerControl>();
        public object Current => null;
        public void Reset() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool MoveNext()
        {
            bool impostor = PlayerControl.LocalPlayer.JCLEEAHKPKG.CIDDOFDJHJH;
            int impostors = PlayerControl.AllPlayerControls.Count(p => p.JCLEEAHKPKG != null && p.JCLEEAHKPKG.CIDDOFDJHJH);
            Color color = impostor ? Color.red : new Color(0.55f, 1f, 1f);
            __4__this.Title.Text = impostor ? "Impostor" : "Crewmate";
            __4__this.Title.Color = color;
            __4__this.BackgroundBar.material.SetColor("_Color", color);
            __4__this.ImpostorText.Text = impostors == 1 ? "There is 1 Impostor aboard" : $"There are {impostors} Impostors aboard";
            __4__this.ImpostorText.gameObject.SetActive(!impostor);
            return false;
        }
    }
}

public class OverlayKillAnimation : MonoBehaviour
{
    // The killer's look as the overlay draws it.
    public int killerColorId;
    public uint killerHatId, killerSkinId, killerPetId;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Begin(GameData.OFKOJOKOOAK kInfo, GameData.OFKOJOKOOAK vInfo)
    {
        killerColorId = kInfo.JFHFMIKFHGG;
        killerHatId = kInfo.MFIOGLKPMGD;
        killerSkinId = kInfo.LFDAHOFPIAM;
        killerPetId = kInfo.GKFOHNJHFOE;
    }
}

public class KillAnimation
{
    public AnimationClip BlurAnim = new AnimationClip();
    public static void SetMovement(PlayerControl source, bool canMove) => source.MyPhysics.enabled = source.NetTransform.enabled = canMove;
}

// GameOverReason
public enum JBJHCLOILBF { }

// PhysicsHelpers
public static class IEPBCHBGDOA
{
    // AnythingBetween: the stand-in has no colliders, so nothing ever stands between two points.
    public static bool HKFKKEKGLHF(Vector2 source, Vector2 direction, float distance, int layerMask) => false;
}
