// Stand-in for the game's player, player-data and cosmetics classes (obfuscated names as the game
// ships them): PlayerControl, GameData and its player info, bodies, pets, hats, skins, palette,
// sound, camera, plus the player's hat parent and network transform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Hazel;
using PowerTools;
using UnhollowerBaseLib;
using UnityEngine;
using Il2CppList = Il2CppSystem.Collections.Generic;

public abstract class DestroyableSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    // Instance
    public static T PNHJJOPNHNC;
}

public class PlayerControl : InnerNet.InnerNetObject
{
    public static PlayerControl LocalPlayer;
    public static Il2CppList.List<PlayerControl> AllPlayerControls = new Il2CppList.List<PlayerControl>();
    public static IGDMNKLDEPI GameOptions;

    public byte PlayerId;
    // Data
    public GameData.OFKOJOKOOAK JCLEEAHKPKG;
    // myRend
    public SpriteRenderer LNMJKMLHMIM;
    public TextRenderer nameText;
    public PlayerPhysics MyPhysics;
    public CustomNetworkTransform NetTransform;
    public HatParent HatRenderer;
    public PetBehaviour CurrentPet;
    public Il2CppList.List<PlayerTask> myTasks = new Il2CppList.List<PlayerTask>();
    public Il2CppReferenceArray<KillAnimation> KillAnimations;
    public AudioClip KillSfx = new AudioClip();
    public bool inVent;

    // Awake: the prefab's parts, and the player joins AllPlayerControls.
    internal override void OnAdded()
    {
        LNMJKMLHMIM = gameObject.AddComponent<SpriteRenderer>();
        gameObject.AddComponent<SpriteAnim>();
        NetTransform = gameObject.AddComponent<CustomNetworkTransform>();
        MyPhysics = gameObject.AddComponent<PlayerPhysics>();
        nameText = AddChild<TextRenderer>("Names");
        HatRenderer = AddChild<HatParent>("HatParent");
        KillAnimations = new KillAnimation[] { new KillAnimation() };
        AllPlayerControls.Add(this);
    }

    // Shows the looks the player info holds.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Start()
    {
        if (JCLEEAHKPKG == null) return;
        SetName(JCLEEAHKPKG.JCLLONBMJCP, false);
        SetColor(JCLEEAHKPKG.JFHFMIKFHGG);
        if (!DestroyableSingleton<HatManager>.PNHJJOPNHNC) return;
        SetHat(JCLEEAHKPKG.MFIOGLKPMGD, JCLEEAHKPKG.JFHFMIKFHGG);
        SetSkin(JCLEEAHKPKG.LFDAHOFPIAM);
        SetPet(JCLEEAHKPKG.GKFOHNJHFOE);
    }

    /// <summary>
    /// Gives the transform's position as it is; the game adds the player's collider offset to it.
    /// </summary>
    public Vector2 GetTruePosition() => transform.position;
    /// <summary>
    /// Empty in this stub, so no kill cooldown is ever set; the game stores the given time as the
    /// player's kill timer.
    /// </summary>
    public void SetKillTimer(float time) { }

    public void SetName(string name, bool dontCensor) => nameText.Text = name;
    public void SetColor(int bodyColor)
    {
        SetPlayerMaterialColors(bodyColor, LNMJKMLHMIM);
        if (CurrentPet) SetPlayerMaterialColors(bodyColor, CurrentPet.rend);
    }
    private static void SetPlayerMaterialColors(int colorId, Renderer rend)
    {
        rend.material.SetColor("_BackColor", GLNPIJPGGNJ.CHIIBPFJACF[colorId]);
        rend.material.SetColor("_BodyColor", GLNPIJPGGNJ.CALCLMEEPGL[colorId]);
    }
    public void SetHat(uint hatId, int colorId) => HatRenderer.SetHat(hatId, colorId);
    public void SetSkin(uint skinId) => MyPhysics.SetSkin(skinId);
    public void SetPet(uint petId)
    {
        if (CurrentPet) Destroy(CurrentPet.gameObject);
        CurrentPet = Instantiate(DestroyableSingleton<HatManager>.PNHJJOPNHNC.BIEOOOMIPCN(petId));
        CurrentPet.transform.position = transform.position;
        CurrentPet.Source = this;
        if (JCLEEAHKPKG != null) SetPlayerMaterialColors(JCLEEAHKPKG.JFHFMIKFHGG, CurrentPet.rend);
    }

    // The host deals impostors: flags them here and sends the game's SetInfected RPC (3).
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RpcSetInfected(Il2CppReferenceArray<GameData.OFKOJOKOOAK> infected)
    {
        byte[] ids = infected.Select(p => p.GMBAIPNOKLP).ToArray();
        SetInfected(ids);
        MessageWriter writer = AmongUsClient.Instance.StartRpcImmediately(NetId, 3, SendOption.Reliable);
        writer.WriteBytesAndSize(ids);
        AmongUsClient.Instance.FinishRpcImmediately(writer);
    }
    private static void SetInfected(byte[] ids)
    {
        foreach (GameData.OFKOJOKOOAK info in GameData.Instance.AllPlayers)
            if (ids.Contains(info.GMBAIPNOKLP)) info.CIDDOFDJHJH = true;
    }
    public void RemoveInfected() => JCLEEAHKPKG.CIDDOFDJHJH = false;

    // Game RPCs this stand-in sends; the plug-in's own (140 and up) are handled by its patch.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void HandleRpc(byte callId, MessageReader reader)
    {
        // Only call 3 is handled in this stub; the game's own HandleRpc also handles its other
        // calls, such as setting names and colours and murders.
        switch (callId)
        {
            case 3:
                SetInfected(reader.ReadBytesAndSize());
                break;
        }
    }

    /// <summary>
    /// Only stores the options in this stub; the game also sends them to the other clients by RPC.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RpcSyncSettings(IGDMNKLDEPI gameOptions) => GameOptions = gameOptions;

    // Only a living, connected impostor kills: the victim dies and leaves a body where it stood.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void MurderPlayer(PlayerControl target)
    {
        if (!target || JCLEEAHKPKG.FGNJJFABIHJ || !JCLEEAHKPKG.CIDDOFDJHJH || JCLEEAHKPKG.GBPMEHJFECK) return;
        if (target.JCLEEAHKPKG == null || target.JCLEEAHKPKG.FGNJJFABIHJ) return;
        target.Die(KAPJFCMEBJE.Kill);
        DeadBody body = new GameObject("DeadBody").AddComponent<DeadBody>();
        body.ParentId = target.PlayerId;
        body.transform.position = target.transform.position;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Die(KAPJFCMEBJE reason) => JCLEEAHKPKG.FGNJJFABIHJ = true;
    public void Revive() => JCLEEAHKPKG.FGNJJFABIHJ = false;

    // The report leads to the meeting.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CmdReportDeadBody(GameData.OFKOJOKOOAK target) => StartCoroutine(CoStartMeeting(target));

    // The meeting starts by clearing every body from the map.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public IEnumerator CoStartMeeting(GameData.OFKOJOKOOAK target)
    {
        // The stub ends after this step; the game's coroutine goes on to create and open the
        // meeting HUD.
        foreach (DeadBody body in FindObjectsOfType<DeadBody>()) Destroy(body.gameObject);
        yield break;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetTasks(Il2CppList.List<PlayerTask> tasks) => StartCoroutine(new BMAHBGFMEGD(this, tasks));

    public void RemoveTask(PlayerTask task)
    {
        myTasks.Remove(task);
        Destroy(task.gameObject);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CompleteTask(uint idx)
    {
        PlayerTask task = myTasks.FirstOrDefault(t => t.Id == idx);
        if (!task) return;
        task.IsComplete = true;
        GameData.Instance?.RecomputeTaskCounts();
    }

    // CoSetTasks: the player's task list becomes the given tasks.
    public class BMAHBGFMEGD : Il2CppSystem.Object, IEnumerator
    {
        private readonly PlayerControl m_Owner;
        private readonly Il2CppList.List<PlayerTask> m_Tasks;
        public BMAHBGFMEGD(PlayerControl owner, Il2CppList.List<PlayerTask> tasks) { m_Owner = owner; m_Tasks = tasks; }
        public object Current => null;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool MoveNext()
        {
            m_Owner.myTasks.Clear();
            m_Owner.myTasks.AddRange(m_Tasks);
            return false;
        }
        public void Reset() { }
    }
}

public class PlayerPhysics : MonoBehaviour
{
    public SkinLayer Skin;
    // Animator
    public SpriteAnim NDIJGONKPMC;
    public AnimationClip IdleAnim = new AnimationClip();

    internal override void OnAdded()
    {
        NDIJGONKPMC = GetComponent<SpriteAnim>() ?? gameObject.AddComponent<SpriteAnim>();
        Skin = AddChild<SkinLayer>("Skin");
    }

    public void SetSkin(uint skinId) => Skin.MPEPCGDPFOD(skinId, GetComponent<SpriteRenderer>()?.flipX ?? false);

    public void ResetMoveState(bool stopCoroutines = true)
    {
        PlayerControl player = GetComponent<PlayerControl>();
        if (player) player.inVent = false;
        NDIJGONKPMC.Play(IdleAnim, 1f);
    }
}

public class CustomNetworkTransform : InnerNet.InnerNetObject
{
    /// <summary>
    /// Empty in this stub; the game stops the transform's movement here.
    /// </summary>
    public void Halt() { }
    public void SnapTo(Vector2 position) => transform.position = new Vector3(position.x, position.y, transform.position.z);
}

public class GameData : InnerNet.InnerNetObject
{
    public static GameData Instance;
    public Il2CppList.List<OFKOJOKOOAK> AllPlayers = new Il2CppList.List<OFKOJOKOOAK>();
    public int TotalTasks;
    public int CompletedTasks;

    // Counts the tasks of connected crewmates (impostors' tasks never count).
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RecomputeTaskCounts()
    {
        TotalTasks = 0;
        CompletedTasks = 0;
        foreach (OFKOJOKOOAK info in AllPlayers)
        {
            if (info.GBPMEHJFECK || info.CIDDOFDJHJH || !info.HGBCDDFNCAC) continue;
            foreach (PlayerTask task in info.HGBCDDFNCAC.myTasks.OfType<NormalPlayerTask>())
            {
                TotalTasks++;
                if (task.IsComplete) CompletedTasks++;
            }
        }
    }

    // PlayerInfo
    public class OFKOJOKOOAK : Il2CppSystem.Object
    {
        public byte GMBAIPNOKLP;        // PlayerId
        public string JCLLONBMJCP = ""; // PlayerName
        public int JFHFMIKFHGG;         // ColorId
        public uint MFIOGLKPMGD;        // HatId
        public uint GKFOHNJHFOE;        // PetId
        public uint LFDAHOFPIAM;        // SkinId
        public bool GBPMEHJFECK;        // Disconnected
        public bool CIDDOFDJHJH;        // IsImpostor
        public bool FGNJJFABIHJ;        // IsDead
        public PlayerControl HGBCDDFNCAC; // Object
        public OFKOJOKOOAK(PlayerControl player) { HGBCDDFNCAC = player; GMBAIPNOKLP = player ? player.PlayerId : (byte)0; }
    }
}

public class DeadBody : MonoBehaviour
{
    public byte ParentId;

    internal override void OnAdded()
    {
        gameObject.AddComponent<SpriteRenderer>();
        gameObject.AddComponent<Animator>();
        // The prefab's bone child.
        new GameObject("Bone").transform.SetParent(transform, false);
    }
}

public class PetBehaviour : MonoBehaviour
{
    public PlayerControl Source;
    public SpriteRenderer rend;
    public SpriteRenderer shadowRend;

    internal override void OnAdded()
    {
        rend = gameObject.AddComponent<SpriteRenderer>();
        shadowRend = AddChild<SpriteRenderer>("Shadow");
    }
}

public class HatBehaviour : ScriptableObject
{
    public Sprite MainImage;
    public string ProductId;
    public int Order;
    public bool InFront;
    public bool NoBounce;
    public Vector2 ChipOffset;
}

// The player's hat: a front and a back layer showing the hat's image.
public class HatParent : MonoBehaviour
{
    public HatBehaviour Hat;
    public SpriteRenderer FrontLayer;
    public SpriteRenderer BackLayer;

    internal override void OnAdded()
    {
        FrontLayer = AddChild<SpriteRenderer>("Front");
        BackLayer = AddChild<SpriteRenderer>("Back");
    }

    public void SetHat(uint hatId, int color)
    {
        Hat = DestroyableSingleton<HatManager>.PNHJJOPNHNC.GetHatById(hatId);
        FrontLayer.sprite = Hat && Hat.InFront ? Hat.MainImage : null;
        BackLayer.sprite = Hat && !Hat.InFront ? Hat.MainImage : null;
    }
}

public class HatManager : DestroyableSingleton<HatManager>
{
    public Il2CppList.List<HatBehaviour> AllHats = new Il2CppList.List<HatBehaviour>();
    public Il2CppList.List<PetBehaviour> AllPets = new Il2CppList.List<PetBehaviour>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public HatBehaviour GetHatById(uint hatId) => hatId < AllHats.Count ? AllHats[(int)hatId] : null;
    // GetPetById
    public PetBehaviour BIEOOOMIPCN(uint petId) => petId < AllPets.Count ? AllPets[(int)petId] : null;
}

// The skin drawn over the player's body.
public class SkinLayer : MonoBehaviour
{
    public SpriteRenderer layer;
    public uint SkinId;

    internal override void OnAdded() => layer = gameObject.AddComponent<SpriteRenderer>();

    // SetSkin
    public void MPEPCGDPFOD(uint skinId, bool flip)
    {
        SkinId = skinId;
        layer.flipX = flip;
    }
}

public class SoundManager : DestroyableSingleton<SoundManager>
{
    // Instance
    public static SoundManager FODPBCKIIOM;
    /// <summary>
    /// Empty in this stub, so no sound ever plays; the game's sound manager plays the clip.
    /// </summary>
    public void PlaySound(AudioClip clip, bool loop, float volume = 1f) { }
}

// Constants
public static class NFONDPLFBCP
{
    // ShouldPlaySfx: only where there is a sound manager to play them.
    public static bool IMDPNBBIMCH() => SoundManager.FODPBCKIIOM;
}

public class FollowerCamera : MonoBehaviour
{
    public bool Locked;
}

// DeathReason
public enum KAPJFCMEBJE { Exile = 0, Kill = 1, Disconnect = 2 }

// TaskTypes (the game's order)
public enum CBFIAGIGOFA
{
    SubmitScan = 0, FuelEngines = 2, UploadData = 7, ResetReactor = 16, FixLights = 17, FixComms = 19, RestoreOxy = 20,
    ResetSeismic = 35, StopCharles = 36,
}

// Palette: the 12 classic body colours and their shadows.
public static class GLNPIJPGGNJ
{
    // PlayerColors
    public static Il2CppStructArray<Color32> CALCLMEEPGL = new Color32[]
    {
        new Color32(198, 17, 17, 255), new Color32(19, 46, 210, 255), new Color32(17, 128, 45, 255), new Color32(238, 84, 187, 255),
        new Color32(240, 125, 13, 255), new Color32(246, 246, 87, 255), new Color32(63, 71, 78, 255), new Color32(215, 225, 241, 255),
        new Color32(107, 47, 188, 255), new Color32(113, 73, 30, 255), new Color32(56, 255, 221, 255), new Color32(80, 240, 57, 255),
    };
    // ShadowColors
    public static Il2CppStructArray<Color32> CHIIBPFJACF = new Color32[]
    {
        new Color32(122, 8, 56, 255), new Color32(9, 21, 142, 255), new Color32(10, 77, 46, 255), new Color32(172, 43, 174, 255),
        new Color32(180, 62, 21, 255), new Color32(195, 136, 34, 255), new Color32(30, 31, 38, 255), new Color32(132, 149, 192, 255),
        new Color32(59, 23, 124, 255), new Color32(94, 38, 21, 255), new Color32(36, 168, 190, 255), new Color32(21, 168, 66, 255),
    };
}

namespace UnityEngine
{
    public class AudioClip : Object { }
}
