/*
 * Tests the lobby side of the plug-in: hats from embedded data and a folder, credits on the ping
 * and version text, streamer mode, option rows in the game's menu, settings pages and their
 * buttons, and the reset button. It also checks how option bytes travel in call 145 and in the
 * game's option stream. Stored reads every value in OptionTables.optionRows, so tests compare a
 * whole byte snapshot. xUnit runs Dispose after each test, and Dispose turns streamer mode back
 * off after an odd number of toggles, returns to page 0, restores the working directory and
 * deletes the temporary folder.
 */
using System;
using System.IO;
using System.Linq;
using Hazel;
using TownOfImpostors.Classes;
using TownOfImpostors.Composer;
using TownOfImpostors.Configurations;
using TownOfImpostors.Example;
using TownOfImpostors.Models;
using UnityEngine;
using Xunit;
using static TownOfImpostors.Writers.CustomOptionId;
using Object = UnityEngine.Object;

namespace TownOfImpostors.Tests
{
    public class LobbyTests : IDisposable
    {
        /// <summary>
        /// Text the plug-in appends to the game version and the ping text; the tests compare it
        /// exactly.
        /// </summary>
        private const string Credits = "\n[FFA500FF]内鬼小镇 v1.7.1\n模组作者 GalvoTix (GalvoTix#1111)\n美工 Nox (Alrotia#1643)\nAntian汉化组汉化";
        private const string Version = "v2020.9.22s" + Credits;
        /// <summary>
        /// Working directory at construction, put back by Dispose because LoadCustomHats changes
        /// it.
        /// </summary>
        private readonly string m_Cwd = Directory.GetCurrentDirectory();
        /// <summary>
        /// Folder for hat files, created only by LoadCustomHats; its random name keeps runs apart.
        /// </summary>
        private readonly string m_Temp = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        /// <summary>
        /// Number of streamer-mode toggles; an odd count means the mode is still on.
        /// </summary>
        private int m_StreamerToggles;

        public void Dispose()
        {
            // Without this, streamer mode would stay on for the next test.
            if (m_StreamerToggles % 2 == 1) ToggleStreamerMode();
            LobbySettingsButtons.JumpToPage(0);
            Directory.SetCurrentDirectory(m_Cwd);
            if (Directory.Exists(m_Temp)) Directory.Delete(m_Temp, true);
        }

        /// <summary>
        /// The 49 hats are three beside the 45 of the embedded table, which LoadTests also counts,
        /// plus the one PNG in the folder. The folder hat's ProductId is "+" plus its file name, it
        /// is not in front, it does not bounce, and its image uses 225 pixels per unit. The list
        /// ends ordered by ProductId from highest to lowest under the current culture.
        /// </summary>
        [Fact]
        public void FirstGetHatByIdAddsEmbeddedAndFolderHatsOnceSortedByProductId()
        {
            HatManager hats = LoadCustomHats();

            hats.GetHatById(0);

            Assert.Equal(3 + 45 + 1, hats.AllHats.Count);
            HatBehaviour file = hats.AllHats.Single(h => h.ProductId == "+Red-Cap_Me_back");
            Assert.Equal((false, true, 225f), (file.InFront, file.NoBounce, file.MainImage.pixelsPerUnit));
            var ids = hats.AllHats.Select(h => h.ProductId).ToList();
            Assert.Equal(ids.OrderByDescending(id => id, StringComparer.CurrentCulture), ids);
        }

        /// <summary>
        /// A worn embedded hat adds a coloured author line after the credits; the folder hat adds
        /// nothing, so the text ends with the credits.
        /// </summary>
        [Theory]
        [InlineData("AJScarf_Darkbrussel", "\n[1FB8FFFF]AJScarf 作者 Darkbrussel[FFFFFFFF]")]
        [InlineData("Red-Cap_Me_back", "")]
        public void PingTrackerNamesTheAuthorOfAWornEmbeddedHat(string hat, string authorLine)
        {
            HatManager hats = LoadCustomHats();
            Host.Player(0).SetHat((uint)hats.AllHats.FindIndex(h => h.name == hat), 0);
            PingTracker ping = Lobby.Hud.GetComponentInChildren<PingTracker>();

            ping.Update();

            Assert.Equal("Ping: 0 ms" + Credits + authorLine, ping.text.Text);
        }

        /// <summary>
        /// With a ReactorVersion text present, the credits and the streamer line go after its
        /// "Reactor" and the shower keeps the bare version. Without it, the shower's own text
        /// carries the version, the credits and the streamer line, which reads off.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void VersionShowerStartPutsCreditsOnTheReactorTextElseOnTheVersion(bool reactor)
        {
            Lobby.Create(2);
            if (reactor) Lobby.Add<TextRenderer>("ReactorVersion").Text = "Reactor";

            VersionShower shower = StartVersionShower();

            TextRenderer credits = reactor ? GameObject.Find("ReactorVersion").GetComponent<TextRenderer>() : shower.text;
            Assert.EndsWith((reactor ? "Reactor" + Credits : Version) + "\n主播模式: 关", credits.Text);
            Assert.Equal(reactor ? "v2020.9.22s" : credits.Text, shower.text.Text);
        }

        /// <summary>
        /// Each toggle changes only the last line, keeps the version and credits before it, and
        /// changes the button's sprite from its off sprite.
        /// </summary>
        [Fact]
        public void StreamerModeButtonFlipsOnlyTheModeLineAndSwapsTheSprite()
        {
            Lobby.Create(2);
            VersionShower shower = StartVersionShower();
            SpriteRenderer icon = GameObject.Find("StreamerModeButton").GetComponent<SpriteRenderer>();
            Sprite offIcon = icon.sprite;

            ToggleStreamerMode();

            Assert.EndsWith(Version + "\n主播模式: 开", shower.text.Text);
            Assert.NotSame(offIcon, icon.sprite);
            ToggleStreamerMode();
            Assert.EndsWith(Version + "\n主播模式: 关", shower.text.Text);
        }

        /// <summary>
        /// With streamer mode off, the clipboard is untouched, the room name is DCBA and the game
        /// id shows as typed. With it on, the room code goes to the clipboard, the name is blank
        /// and the six characters show as six asterisks.
        /// </summary>
        [Theory]
        [InlineData(false, "", "DCBA", "ABCDEF")]
        [InlineData(true, "DCBA", "", "******")]
        public void StreamerModeCopiesTheRoomCodeBlanksTheNameAndMasksTheGameIdBox(bool streamer, string clipboard, string roomName, string gameIdShown)
        {
            Lobby.Create(2);
            StartVersionShower();
            if (streamer) ToggleStreamerMode();
            // Cleared first so that a value from elsewhere cannot pass the clipboard check.
            GUIUtility.systemCopyBuffer = "";
            GameStartManager start = Lobby.Add<GameStartManager>("GameStartManager");
            TextBox gameId = Lobby.Add<TextBox>("GameIdText");

            start.Start();
            gameId.SetText("ABCDEF");
            Lobby.Hud.Chat.TextArea.SetText("hi");

            Assert.Equal((clipboard, roomName, gameIdShown), (GUIUtility.systemCopyBuffer, start.GameRoomName.Text, gameId.outputText.Text));
            // The chat box shows its text unmasked, so the masking applies to the game id box
            // only.
            Assert.Equal("hi", Lobby.Hud.Chat.TextArea.outputText.Text);
        }

        /// <summary>
        /// The row count pins three and twelve rows beyond one row per entry of optionRows. Shown
        /// writes a number row as title, value, min..max and +step; the kill cooldown shows 25, a
        /// range of 5 to 120 and a step of 2.5. The option id cast to StringNames also maps to its
        /// title through the translation controller.
        /// </summary>
        [Fact]
        public void OptionsMenuStartAddsAHeaderAndARowOfTheRightKindPerOption()
        {
            Lobby.Create(2);

            GameOptionsMenu menu = OpenMenu();

            Assert.Equal(3 + 12 + OptionTables.optionRows.Length, menu.IGFJIPMAJHF.Count);
            Assert.Equal("[FFA100FF]警长[FFFFFFFF]", Row<ToggleOption>(menu, OptionPage.警长).TitleText.Text);
            Assert.Equal("%警长生成概率 100 0..100 +5", Shown(Row<NumberOption>(menu, SheriffChance)));
            Assert.Equal("#最大警长数量 1 0..10 +1", Shown(Row<NumberOption>(menu, SheriffCount)));
            Assert.Equal("警长击杀冷却 25 5..120 +2.5", Shown(Row<NumberOption>(menu, SheriffKillCooldown)));
            Assert.Equal("无辜目标也会死亡 True", Shown(Row<ToggleOption>(menu, SheriffCanKillNonImpostors)));
            Assert.Equal("警长击杀冷却", DestroyableSingleton<TranslationController>.PNHJJOPNHNC.GetString((StringNames)SheriffKillCooldown));
        }

        /// <summary>
        /// Values stored after the menu opened (40 and 1) show only once OnEnable runs on each row;
        /// the page header keeps its coloured title.
        /// </summary>
        [Fact]
        public void OnEnableRefillsThePluginRowsFromTheStoredValues()
        {
            Lobby.Create(2);
            GameOptionsMenu menu = OpenMenu();
            NumberOption timer = Row<NumberOption>(menu, SheriffKillCooldown);
            ToggleOption toggle = Row<ToggleOption>(menu, ShowSheriff);
            ToggleOption header = Row<ToggleOption>(menu, OptionPage.警长);
            Lobby.SetOption(SheriffKillCooldown, 40);
            Lobby.SetOption(ShowSheriff, 1);

            timer.OnEnable();
            toggle.OnEnable();
            header.OnEnable();

            Assert.Equal("警长击杀冷却 40 5..120 +2.5", Shown(timer));
            Assert.Equal("显示警长 True", Shown(toggle));
            Assert.Equal("[FFA100FF]警长[FFFFFFFF]", header.TitleText.Text);
        }

        /// <summary>
        /// With HostId 0 the change is stored (40 and 1) and two 145 calls go out, the last
        /// carrying every stored byte. With HostId 1 the defaults 25 and 0 stay and nothing is
        /// sent.
        /// </summary>
        [Theory]
        [InlineData(0, 40, 1, 2)]
        [InlineData(1, 25, 0, 0)]
        public void OnlyTheHostsChangeStoresTheByteAndSendsRpc145(int hostId, byte timerStored, byte toggleStored, int rpcs)
        {
            Lobby.Create(2);
            AmongUsClient.Instance.HostId = hostId;
            GameOptionsMenu menu = OpenMenu();
            NumberOption timer = Row<NumberOption>(menu, SheriffKillCooldown);
            ToggleOption toggle = Row<ToggleOption>(menu, ShowSheriff);
            // Value and the check mark are set before the handlers are invoked, so the handlers
            // read the new state.
            timer.Value = 40f;
            toggle.CheckMark.enabled = true;

            timer.OnValueChanged.Invoke(timer);
            toggle.OnValueChanged.Invoke(toggle);

            Assert.Equal((timerStored, toggleStored), (SheriffKillCooldown.GetValueFromReference(), ShowSheriff.GetValueFromReference()));
            var sent = Host.SentSince(0);
            Assert.Equal(rpcs, sent.Count(m => m.CallId == 145));
            Assert.Equal(rpcs == 0 ? null : Stored(), sent.LastOrDefault().Bytes);
        }

        /// <summary>
        /// Each page gets a button named after its page id. The named page button jumps to page 13,
        /// Next wraps round to 0 and Prev goes back to 13, which the header then shows as (13/13).
        /// </summary>
        [Fact]
        public void LobbyStartMakesPageButtonsAndNextPrevWrapAroundThePages()
        {
            Lobby.Create(2);
            Assert.All(OptionTables.m_Pages, page => Assert.NotNull(GameObject.Find(page.m_PageId.ToString())));

            Click("骗术师");
            Click("NextButton");
            int afterNext = OptionTables.currentPage;
            Click("PrevButton");

            Assert.Equal((0, 13), (afterNext, OptionTables.currentPage));
            Object.FindObjectOfType<LobbyBehaviour>().FixedUpdate();
            Assert.StartsWith("[FFA500FF]内鬼小镇(13/13)[FFFFFFFF]\n\n[", Lobby.Hud.GameSettings.Text);
        }

        /// <summary>
        /// With HostId 1 the local client is not the host. A new lobby start then makes two buttons
        /// beyond one per page, and none of them is ResetButton.
        /// </summary>
        [Fact]
        public void OnlyTheHostGetsTheResetButton()
        {
            Lobby.Create(2);
            AmongUsClient.Instance.HostId = 1;
            int before = LobbySettingsButtons.lobbyButtons.Count;

            Lobby.Add<LobbyBehaviour>("Lobby").Start();

            var made = LobbySettingsButtons.lobbyButtons.Skip(before).Select(button => button.name).ToList();
            Assert.Equal(2 + OptionTables.m_Pages.Length, made.Count);
            Assert.DoesNotContain("ResetButton", made);
        }

        /// <summary>
        /// Page 0 holds the summary with map and player count, page 1 the role chances, and page 4
        /// the sheriff's own options with units and on/off words.
        /// </summary>
        [Theory]
        [InlineData(0, "[FFA500FF]内鬼小镇(0/13)[FFFFFFFF]\nMap: 0\nPlayers: 2\n")]
        [InlineData(1, "\n职业:\n[FFA100FF]警长[FFFFFFFF]: 100% (最多: 1)\n")]
        [InlineData(4, "\n[FFA100FF]警长[FFFFFFFF]\n%警长生成概率: 100%\n#最大警长数量: 1\n警长击杀冷却: 25秒\n显示警长: 关\n无辜目标也会死亡: 开\n")]
        public void SettingsPagesShowTheSummaryTheRoleChancesAndOneRolesOptions(int page, string shown)
        {
            Lobby.Create(2);
            LobbySettingsButtons.JumpToPage(page);

            string text = PlayerControl.GameOptions.PGDIEOCAHEK(2);

            Assert.Contains(shown, text);
        }

        /// <summary>
        /// The reset button is drawn at alpha 0.5 while all options are at their defaults and at 1
        /// once one of them differs. Clicking restores the default 25 either way, but call 145 goes
        /// out only when something changed.
        /// </summary>
        [Theory]
        [InlineData(false, 0.5f, 0)]
        [InlineData(true, 1f, 1)]
        public void ResetLightsUpAndRestoresDefaultsOnlyWhenAnOptionChanged(bool changed, float alpha, int rpcs)
        {
            Lobby.Create(2);
            if (changed) Lobby.SetOption(SheriffKillCooldown, 40);
            Object.FindObjectOfType<LobbyBehaviour>().FixedUpdate();
            float shownAlpha = GameObject.Find("ResetButton").GetComponent<SpriteRenderer>().color.a;

            Click("ResetButton");

            Assert.Equal(alpha, shownAlpha);
            Assert.Equal(25, SheriffKillCooldown.GetValueFromReference());
            Assert.Equal(rpcs, Host.SentSince(0).Count(m => m.CallId == 145));
        }

        /// <summary>
        /// The kill cooldown is set to 40 and written after the game's options. A fresh lobby at
        /// defaults reads the bytes back, through an Il2Cpp BinaryReader or a Hazel MessageReader,
        /// and either way ends with the writer's stored bytes.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void OptionBytesWrittenAfterTheGamesOptionsAreReadBackOnAnotherClient(bool fromStream)
        {
            Lobby.Create(2);
            Lobby.SetOption(SheriffKillCooldown, 40);
            var buffer = new MemoryStream();
            PlayerControl.GameOptions.BKHEOGPCJNC(new Il2CppSystem.IO.BinaryWriter(buffer), 4);
            byte[] hostOptions = Stored();
            // The second lobby starts from defaults, so its kill cooldown row opens at 25.
            Lobby.Create(2);
            NumberOption timer = Row<NumberOption>(OpenMenu(), SheriffKillCooldown);

            _ = fromStream
                ? IGDMNKLDEPI.BBEAAOOCKOP(new Il2CppSystem.IO.BinaryReader(new MemoryStream(buffer.ToArray())))
                : IGDMNKLDEPI.BBEAAOOCKOP(MessageReader.Get(buffer.ToArray()));

            Assert.Equal(hostOptions, Stored());
            // Only the stream reader refreshes the open menu.
            Assert.Equal(fromStream ? 40f : 25f, timer.Value);
        }

        /// <summary>
        /// XOR with 1 flips the low bit of every byte, so each value differs from its default: 25
        /// becomes 24 and 0 becomes 1. After call 145 every stored byte matches.
        /// </summary>
        [Fact]
        public void Rpc145FromTheHostSetsTheSameValues()
        {
            Lobby.Create(2);
            byte[] hostOptions = Stored().Select(value => (byte)(value ^ 1)).ToArray();

            Host.Receive(145, hostOptions);

            Assert.Equal(hostOptions, Stored());
        }

        /// <summary>
        /// Puts one PNG in a folder under m_Temp and moves the working directory there, so the
        /// folder's relative name points at it; Dispose moves it back.
        /// </summary>
        private HatManager LoadCustomHats()
        {
            string folder = Path.Combine(m_Temp, "TownOfImpostors_CustomHats");
            Directory.CreateDirectory(folder);
            // The header of a 300x200 PNG.
            File.WriteAllBytes(Path.Combine(folder, "Red-Cap_Me_back.png"), new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 1, 44, 0, 0, 0, 200 });
            Directory.SetCurrentDirectory(m_Temp);
            // The hats load on the process's first call; this lobby's HatManager takes that first call.
            HatManagerPatches.HatManagerGetHatByIdPatch._HatsLoaded = false;
            Lobby.Create(2);
            HatManager hats = DestroyableSingleton<HatManager>.PNHJJOPNHNC;
            hats.GetHatById(0);
            return hats;
        }

        /// <summary>
        /// BottomButtons exists before Start runs, and the StreamerModeButton that other tests find
        /// by name is present after Start.
        /// </summary>
        private static VersionShower StartVersionShower()
        {
            Lobby.Add<AspectPosition>("BottomButtons");
            VersionShower shower = Lobby.Add<VersionShower>("VersionShower");
            shower.Start();
            return shower;
        }

        /// <summary>
        /// Counted so that Dispose can turn the mode back off.
        /// </summary>
        private void ToggleStreamerMode()
        {
            m_StreamerToggles++;
            GameObject.Find("StreamerModeButton").GetComponent<PassiveButton>().OnClick.Invoke();
        }

        private static GameOptionsMenu OpenMenu()
        {
            GameOptionsMenu menu = Lobby.Add<GameOptionsMenu>("GameOptionsMenu");
            menu.Start();
            return menu;
        }

        /// <summary>
        /// Title is compared as an int, so values of either CustomOptionId or OptionPage select
        /// rows; Single throws when no row matches or when two rows do.
        /// </summary>
        private static T Row<T>(GameOptionsMenu menu, Enum title) where T : OptionBehaviour
            => menu.IGFJIPMAJHF.OfType<T>().Single(row => (int)row.Title == Convert.ToInt32(title));

        private static string Shown(NumberOption row) => $"{row.TitleText.Text} {row.Value} {row.ValidRange.min}..{row.ValidRange.max} +{row.Increment}";

        private static string Shown(ToggleOption row) => $"{row.TitleText.Text} {row.CheckMark.enabled}";

        private static void Click(string button) => GameObject.Find(button).GetComponent<ButtonBehavior>().OnClick.Invoke();

        /// <summary>
        /// One byte per option row, in table order.
        /// </summary>
        private static byte[] Stored() => OptionTables.optionRows.Select(row => row.m_Value).ToArray();
    }
}
