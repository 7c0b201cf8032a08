// The host's part of the start, on the stand-ins of the game and BepInEx: builds a lobby of
// players, loads the plug-in as BepInEx does, and calls the game's methods in the game's order.
// The tests build their lobbies with it too.
using System.Collections.Generic;
using System.Linq;
using TownOfImpostors.Classes;
using TownOfImpostors.Consumers;
using TownOfImpostors.Writers;
using UnhollowerBaseLib;
using UnityEngine;

namespace TownOfImpostors.Example
{
    public static class Lobby
    {
        public static TownOfImpostorsPlugin Plugin;
        public static HudManager Hud;
        public static ShipStatus Ship;
        public static List<PlayerControl> Players = new List<PlayerControl>();
        private static readonly List<GameObject> s_Scene = new List<GameObject>();
        private static byte[] s_Defaults;

        /// <summary>
        /// A lobby of players 0..count-1, player 0 the local player and host, with the HUD and the
        /// lobby started. The plug-in is loaded once, before the first lobby, as BepInEx does.
        /// </summary>
        public static void Create(int count)
        {
            Clear();
            AmongUsClient.Instance = Add<AmongUsClient>("AmongUsClient");
            AmongUsClient.Instance.GameId = 0x41424344;
            GameData.Instance = Add<GameData>("GameData");
            PlayerControl.GameOptions = new IGDMNKLDEPI();
            DestroyableSingleton<TranslationController>.PNHJJOPNHNC = Add<TranslationController>("TranslationController");
            HatManager hats = Add<HatManager>("HatManager");
            DestroyableSingleton<HatManager>.PNHJJOPNHNC = hats;
            for (int i = 0; i < 3; i++)
                hats.AllHats.Add(new HatBehaviour { name = "hat_" + i, ProductId = "hat_" + i });
            hats.AllPets.Add(Add<PetBehaviour>("EmptyPet"));
            Add<Camera>("Main Camera").gameObject.AddComponent<FollowerCamera>();

            for (byte i = 0; i < count; i++)
            {
                PlayerControl player = Add<PlayerControl>("Player " + i);
                player.PlayerId = i;
                player.NetId = (uint)(10 + i);
                player.JCLEEAHKPKG = new GameData.OFKOJOKOOAK(player) { JCLLONBMJCP = "Player" + i, JFHFMIKFHGG = i % 12 };
                GameData.Instance.AllPlayers.Add(player.JCLEEAHKPKG);
                player.transform.position = new Vector3(i * 3f, 0f, 0f);
                player.Start();
                Players.Add(player);
            }
            PlayerControl.LocalPlayer = Players[0];

            if (Plugin == null)
            {
                Plugin = new TownOfImpostorsPlugin();
                Plugin.Load();
                s_Defaults = OptionTables.optionRows.Select(row => row.m_Value).ToArray();
            }
            Hud = Add<HudManager>("Hud");
            DestroyableSingleton<HudManager>.PNHJJOPNHNC = Hud;
            Hud.Chat.Awake();
            Hud.Start();
            LobbyBehaviour lobby = Add<LobbyBehaviour>("Lobby");
            lobby.Start();
            lobby.FixedUpdate();
        }

        /// <summary>
        /// Sets one option's stored byte, as the settings menu does.
        /// </summary>
        public static void SetOption(CustomOptionId option, byte value)
            => OptionTables.optionRows.First(row => row._Option == option).m_Value = value;

        /// <summary>
        /// The host deals the impostors (the plug-in deals its roles on top), then the match starts.
        /// </summary>
        public static void StartMatch(params int[] impostors)
        {
            DealImpostors(impostors);
            StartShip();
        }

        public static void DealImpostors(params int[] impostors)
            => PlayerControl.LocalPlayer.RpcSetInfected(impostors.Select(i => Players[i].JCLEEAHKPKG).ToArray());

        /// <summary>
        /// Every player gets two tasks, and the ship starts: vents, the med scanner, the security
        /// consoles and the gas can.
        /// </summary>
        public static void StartShip()
        {
            foreach (PlayerControl player in Players)
            {
                var tasks = new Il2CppSystem.Collections.Generic.List<PlayerTask>();
                for (uint id = 0; id < 2; id++)
                {
                    NormalPlayerTask task = Add<NormalPlayerTask>("Task");
                    task.GJAPPOMNAIO(id);
                    task.IAIHFLJJGNN(player);
                    task.TaskType = id == 0 ? CBFIAGIGOFA.FuelEngines : CBFIAGIGOFA.UploadData;
                    tasks.Add(task);
                }
                player.SetTasks(tasks);
            }

            Ship = Add<ShipStatus>("Ship");
            for (int i = 0; i < 2; i++)
            {
                Vent vent = Add<Vent>("Vent " + i);
                vent.Id = i;
                vent.transform.position = new Vector3(i * 10f, 2f, 0f);
            }
            Add<MedScannerBehaviour>("MedScanner").transform.position = new Vector3(20f, 0f, 0f);
            SystemConsole vitals = Add<SystemConsole>("panel_vitals");
            vitals.useIcon = ImageNames.VitalsIcon;
            SystemConsole cameras = Add<SystemConsole>("task_cams");
            cameras.useIcon = ImageNames.CamerasIcon;
            SystemConsole doorLog = Add<SystemConsole>("SurvLogConsole");
            doorLog.useIcon = ImageNames.DoorLogsIcon;
            Add<MapConsole>("MapConsole").useIcon = ImageNames.AdminMapIcon;
            Add<Console>("gasCanConsole").transform.position = new Vector3(-10f, 0f, 0f);
            Ship.Start();
        }

        /// <summary>
        /// One HUD frame of the given length; keys pressed for this frame are released after it.
        /// </summary>
        public static void Frame(float deltaTime = 0.1f, params KeyCode[] keysDown)
        {
            Time.deltaTime = deltaTime;
            Input.KeysDown.UnionWith(keysDown);
            Hud.Update();
            Input.KeysDown.Clear();
        }

        /// <summary>
        /// The game's own kill choice for the local impostor: the nearest living crewmate.
        /// </summary>
        public static void ChooseKillTarget()
        {
            PlayerControl local = PlayerControl.LocalPlayer;
            Hud.KillButton.SetTarget(Players.Where(p => p != local && !p.JCLEEAHKPKG.FGNJJFABIHJ && !p.JCLEEAHKPKG.CIDDOFDJHJH)
                .OrderBy(p => Vector2.Distance(p.transform.position, local.transform.position)).FirstOrDefault());
        }

        /// <summary>
        /// A report: the meeting opens (and is closed again by the caller's exile or by Close).
        /// </summary>
        public static MeetingHud Report(PlayerControl reporter, PlayerControl body)
        {
            reporter.CmdReportDeadBody(body?.JCLEEAHKPKG);
            MeetingHud meeting = Add<MeetingHud>("MeetingHud");
            meeting.Start();
            meeting.StartCoroutine(meeting.CoIntro(reporter.JCLEEAHKPKG, body?.JCLEEAHKPKG));
            return meeting;
        }

        /// <summary>
        /// The meeting closes and the exile screen shows the exiled player, then goes away.
        /// </summary>
        public static void Exile(MeetingHud meeting, PlayerControl exiled)
        {
            meeting.Close();
            ExileController exile = Add<ExileController>("ExileController");
            exile.Begin(exiled?.JCLEEAHKPKG, false);
            exiled?.Die(KAPJFCMEBJE.Exile);
            Object.Destroy(exile.gameObject);
            ExileController.Instance = null;
        }

        /// <summary>
        /// The end screen after the ship's end checks, then the ship goes away.
        /// </summary>
        public static EndGameManager End()
        {
            Ship.NBEBPPBCGLJ();
            EndGameManager end = Add<EndGameManager>("EndGameManager");
            end.BIGANIAENKO();
            Ship.OnDestroy();
            return end;
        }

        public static T Add<T>(string name) where T : Component
        {
            var gameObject = new GameObject(name);
            s_Scene.Add(gameObject);
            return gameObject.AddComponent<T>();
        }

        /// <summary>
        /// Ends a match still running, destroys the scene and restores every option's default.
        /// </summary>
        public static void Clear()
        {
            if (MeetingHud.Instance != null) MeetingHud.Instance.Close();
            if (ShipStatus.Instance != null) ShipStatus.Instance.OnDestroy();
            // The scene is unloaded: what the host, the game and the plug-in made goes with it.
            foreach (GameObject gameObject in s_Scene) Object.Destroy(gameObject);
            foreach (Transform transform in Object.FindObjectsOfType<Transform>()) if (transform.parent == null) Object.Destroy(transform.gameObject);
            s_Scene.Clear();
            Players.Clear();
            PlayerControl.AllPlayerControls.Clear();
            for (int i = 0; i < (s_Defaults?.Length ?? 0); i++) OptionTables.optionRows[i].m_Value = s_Defaults[i];
        }
    }
}
