/*
 * Exercises the jester and arsonist roles, the lovers modifier, the private impostor and lover
 * chat channels and the comms-sabotage anonymity look, all through the static Host and Lobby test
 * harness. Each test builds a lobby, starts a match with chosen impostors, roles or lovers, and
 * sets options either before the start or after it. It then drives frames, button clicks,
 * meetings, kills and chat calls, and checks death flags, win text, HUD objects, colours and sent
 * RPCs. Several checks read static state such as ArsonistRole.dousedPlayers, the ChatPatches
 * toggle objects and ExileController.Instance.
 */
using System.Collections.Generic;
using System.Linq;
using TownOfImpostors.Example;
using TownOfImpostors.Exporters;
using TownOfImpostors.Models;
using TownOfImpostors.Properties;
using TownOfImpostors.Shared;
using TownOfImpostors.Writers;
using UnhollowerBaseLib;
using UnityEngine;
using Xunit;
using static TownOfImpostors.Tests.Host;

namespace TownOfImpostors.Tests
{
    public class NeutralRoleTests
    {
        private const RoleId Jester = RoleId.Jester;
        private const RoleId Arsonist = RoleId.Arsonist;

        /// <summary>
        /// Yields IsDead for indices 0 to players-1 in order, so expected arrays are written by
        /// player index; Dead(3) with only player 2 dead gives false, false, true.
        /// </summary>
        private static IEnumerable<bool> Dead(int players) => Enumerable.Range(0, players).Select(Host.IsDead);

        /// <summary>
        /// Creates a lobby of the given size, then starts a match in which the given role goes to
        /// the player at index holder; impostor is passed to Host.StartMatch as it stands.
        /// </summary>
        private static void Start(int players, int impostor, RoleId role, int holder)
        {
            Host.CreateLobby(players);
            Host.StartMatch(impostor, role, holder);
        }

        /// <summary>
        /// Starts a match with explicit impostor indices, an empty role map and the given lover
        /// indices; passing no lovers gives a match without a couple.
        /// </summary>
        private static void Lovers(int players, int[] impostors, params int[] lovers)
        {
            Host.CreateLobby(players);
            Host.StartMatch(impostors, new Dictionary<RoleId, int[]>(), lovers);
        }

        /// <summary>
        /// Always uses four players and runs one chat update before returning, so the toggle button
        /// and label the chat patches use exist before a test reads them.
        /// </summary>
        private static ChatController OpenChat(int[] impostors, params int[] lovers)
        {
            Lovers(4, impostors, lovers);
            Lobby.Hud.Chat.Update();
            return Lobby.Hud.Chat;
        }

        // The local arsonist clicks the douse button on the nearest player and waits out the douse time.
        private static void Douse()
        {
            // One frame runs before the click, matching the douse test, which also runs a frame
            // after placing players and before clicking.
            Lobby.Frame();
            Click(CustomButtonManager._DouseButton);
            // The douse test sees the bar at half after 2.5 seconds, so a full douse takes 5
            // seconds; 5.1 seconds ends just past it.
            Lobby.Frame(5.1f);
        }

        /// <summary>
        /// Reads the _BodyColor shader property from the renderer's material, which is where the
        /// body colour checks below look.
        /// </summary>
        private static Color BodyColor(Renderer renderer) => renderer.material.GetColor("_BodyColor");

        /// <summary>
        /// Indexes the static colour array on GLNPIJPGGNJ with the value held on the player's data,
        /// giving the colour a player's body is compared against.
        /// </summary>
        private static Color Colour(PlayerControl player) => GLNPIJPGGNJ.CALCLMEEPGL[player.JCLEEAHKPKG.JFHFMIKFHGG];

        /// <summary>
        /// Largest absolute difference over red, green and blue, with alpha ignored; grey (0.5,
        /// 0.5, 0.5) against (0.51, 0.49, 0.5) gives 0.01, inside the 0.02 tolerance used below.
        /// </summary>
        private static float Off(Color a, Color b) => new[] { a.r - b.r, a.g - b.g, a.b - b.b }.Max(Mathf.Abs);

        // The one-second fade of the comms look, then a frame after it.
        private static void Fade()
        {
            // The 0.99 and 0.01 steps add up to exactly one second, so one frame lands just before
            // the fade ends and one at its end, before the trailing frame.
            Lobby.Frame(0.99f);
            Lobby.Frame(0.01f);
            Lobby.Frame();
        }

        [Theory]
        [InlineData(2, new[] { true, true, false, true })]
        [InlineData(3, new[] { false, false, false, true })]
        public void ExiledJesterRevivesAsTheOnlyImpostorKillsTheRestAndWins(int exiled, bool[] dead)
        {
            Start(4, 1, Jester, 2);

            // Player 0 calls a meeting with no body, then the meeting exiles the chosen player.
            Lobby.Exile(Lobby.Report(Player(0), null), Player(exiled));

            // Exiling player 2, the jester, leaves only player 2 alive; exiling player 3 kills
            // only player 3.
            Assert.Equal(dead, Dead(4));
            Assert.Equal(exiled == 2, Player(2).JCLEEAHKPKG.CIDDOFDJHJH);
            Assert.Equal(exiled == 2, Lobby.End().WinText.Text == "小丑胜利");
        }

        [Theory]
        [InlineData(1, "Player2是[E336C3FF]小丑[FFFFFFFF].", "")]
        [InlineData(0, "ImpostorsRemainS", "TasksRemainingPlayer")]
        public void EjectionLineNamesTheJesterAndBlanksItsTaskLine(byte customRoleOnEject, string line, string taskLine)
        {
            // The option is set after the match starts, so the exile text must read it when the
            // ejection begins.
            Start(4, 1, Jester, 2);
            Lobby.SetOption(CustomOptionId.CustomRoleOnEject, customRoleOnEject);
            ExileController exile = Lobby.Add<ExileController>("ExileController");

            exile.Begin(Player(2).JCLEEAHKPKG, false);

            // With the option at 1 the line names player 2 with colour tags around the role, and
            // the task line is blanked; at 0 both values are the plain key names, so nothing is
            // replaced.
            Assert.Equal(line, exile.completeString);
            Assert.Equal(taskLine, DestroyableSingleton<TranslationController>.PNHJJOPNHNC.GetString(StringNames.TasksRemainingPlayer, new Il2CppReferenceArray<Il2CppSystem.Object>(0)));
            // Clears the static instance so later tests do not find this exile controller.
            ExileController.Instance = null;
        }

        /// <summary>
        /// Usable only with the option on and a console that allows impostors; the option off
        /// blocks use even when the console allows it.
        /// </summary>
        [Theory]
        [InlineData(1, true, true)]
        [InlineData(1, false, false)]
        [InlineData(0, true, false)]
        public void JesterFixesOnlyConsolesTheOptionsAllow(byte canFix, bool allowImpostor, bool usable)
        {
            Start(3, 1, Jester, 0);
            Lobby.SetOption(CustomOptionId.JesterCanFixSabotages, canFix);
            // Comms are sabotaged first so a comms fix is pending when the console is checked.
            Lobby.Add<MapRoom>("MapRoom").SabotageComms();
            Console console = Lobby.Add<Console>("CommsConsole");
            console.TaskTypes = new[] { CBFIAGIGOFA.FixComms };
            console.AllowImpostor = allowImpostor;

            console.CanUse(Player(0).JCLEEAHKPKG, out bool canUse, out _);

            Assert.Equal(usable, canUse);
        }

        [Fact]
        public void DouseButtonDousesTheNearPlayerOverTheDouseTimeWithABarAndAnOilIcon()
        {
            Start(3, 1, Arsonist, 0);
            // Player 2 stands 0.8 units from the arsonist, within douse reach.
            Place(2, 0.8f, 0f);
            Lobby.Frame();

            Click(CustomButtonManager._DouseButton);
            Lobby.Frame(2.5f);

            Assert.True(ArsonistRole.m_ProgressBar.gameObject.activeSelf);
            // Halfway through the 5-second douse the bar's x scale is 0.5, checked to three
            // decimals.
            Assert.Equal(0.5f, ArsonistRole.m_ProgressBar.transform.localScale.x, 3);
            Lobby.Frame(2.6f);
            Assert.False(ArsonistRole.m_ProgressBar.gameObject.activeSelf);
            Assert.NotNull(Player(2).nameText.transform.FindChild("DousedIndicator"));
            // The oil icon for player 2 takes that player's colour, while the arsonist's own body
            // colour stays unchanged.
            Assert.Equal(Colour(Player(2)), BodyColor(ArsonistRole.dousedPlayers[2].iconRenderer));
            Assert.Equal(Colour(Player(0)), BodyColor(Player(0).LNMJKMLHMIM));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void IgniteOnlyOnceEveryoneInReachIsDousedKillsTheRestShowsTheOverlayAndWins(bool allDoused)
        {
            Start(3, 1, Arsonist, 0);
            // Player 1 is 0.5 away; player 2 is either 0.5 away or 1.2 away, past the 0.8 distance
            // dousing worked at in the test above, so the second douse only reaches player 2 in
            // the first case.
            Place(1, 0.5f, 0f);
            Place(2, 0f, allDoused ? 0.5f : 1.2f);
            Douse();
            Douse();
            Lobby.Frame();
            // Counting RPCs here makes the next check see only what the ignite click sends.
            int sent = AmongUsClient.Instance.SentRpcs.Count;

            Click(CustomButtonManager.m_IgniteButton);

            // A full douse sends a single RPC with call id 152; with player 2 undoused, ignite
            // sends nothing.
            Assert.Equal(allDoused ? new byte[] { 152 } : new byte[0], Host.SentSince(sent).Select(m => m.CallId));
            Assert.Equal(new[] { false, allDoused, allDoused }, Dead(3));
            Assert.Equal(allDoused, GameObject.Find("ArsonistWinOverlay") != null);
            Assert.Equal(allDoused, Lobby.End().WinText.Text == "纵火犯胜利");
        }

        [Fact]
        public void MustRefuelLimitsDousesUntilTheGasCanRefills()
        {
            Host.CreateLobby(3);
            // Both options are set before the match starts, with a limit of one douse per fill.
            Lobby.SetOption(CustomOptionId.ArsonistMustRefuel, 1);
            Lobby.SetOption(CustomOptionId.ArsonistDouseCount, 1);
            Host.StartMatch(1, Arsonist, 0);
            Place(1, 0.5f, 0f);
            Place(2, 0f, 0.5f);
            // The ship's FuelEngines task template, whose minigame the gas can opens.
            NormalPlayerTask fuel = Lobby.Add<NormalPlayerTask>("FuelTask");
            fuel.TaskType = CBFIAGIGOFA.FuelEngines;
            fuel.MinigamePrefab = Lobby.Add<RefuelStage>("RefuelStage");
            Lobby.Ship.NormalTasks = new[] { fuel };
            // The second douse is refused because the one douse is used up, so only one player is
            // doused and the arrow to the gas can shows.
            Douse();
            Douse();
            Assert.Single(ArsonistRole.dousedPlayers);
            Assert.True(ArsonistRole.m_GasCanArrow.gameObject.activeSelf);

            GameObject.Find("gasCanConsole").GetComponent<Console>().Use();
            RefuelStage stage = Camera.main.GetComponentInChildren<RefuelStage>();
            // Sets this field on the stage and closes it, after which one douse is available
            // again.
            stage.KNAMGBIICAG = true;
            stage.Close();

            Assert.Equal(1, ArsonistRole._DousesLeft);
            Douse();
            Assert.Equal(2, ArsonistRole.dousedPlayers.Count);
        }

        [Theory]
        [InlineData(1, false)]
        [InlineData(0, true)]
        public void GameContinuesWhileTheArsonistLivesPerOption(byte option, bool over)
        {
            Start(4, 1, Arsonist, 2);
            Lobby.SetOption(CustomOptionId.GameContinuesWithArsonist, option);
            // Players 0 and 3 die, leaving the killer, player 1, and the arsonist, player 2.
            Player(1).MurderPlayer(Player(0));
            Player(1).MurderPlayer(Player(3));
            // Clearing winners first makes the winner count reflect only the check below.
            TempData.winners.Clear();

            // Runs NBEBPPBCGLJ on the ship, after which the test reads whether the game ended.
            Lobby.Ship.NBEBPPBCGLJ();

            // With the option at 1 the living arsonist keeps the game going; at 0 the two deaths
            // end it.
            Assert.Equal(over, Lobby.Ship.IsGameOverDueToDeath());
            Assert.Equal(over, TempData.winners.Count > 0);
        }

        [Fact]
        public void LoversGetTheirLineAndMeetingHearts()
        {
            Lovers(4, new[] { 1 }, 0, 2);

            MeetingHud meeting = Lobby.Report(Player(0), null);
            meeting.Update();

            // Player 0's first task is the text line naming the partner, player 2.
            Assert.Equal("[FF5EDCFF]相恋对象[FFFFFFFF] Player2\n", ((ImportantTextTask)Player(0).myTasks[0]).Text);
            // Heart icons are expected on the two lovers, players 0 and 2, in the meeting's area
            // order.
            Assert.Equal(new[] { true, false, true, false }, meeting.DHCOPOOJCLN.Select(a => a.transform.FindChild("LoverIcon") != null));
            meeting.Close();
        }

        [Theory]
        [InlineData(1, true)]
        [InlineData(0, false)]
        public void LoverDiesWithTheOtherPerOption(byte dieTogether, bool dead)
        {
            Lovers(4, new[] { 1 }, 0, 2);
            Lobby.SetOption(CustomOptionId.LoversModifier, 1);
            Lobby.SetOption(CustomOptionId.LoversDieTogether, dieTogether);

            // The impostor kills lover 2; lover 0 dies too only when die-together is 1.
            Player(1).MurderPlayer(Player(2));

            Assert.Equal(dead, Host.IsDead(0));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void LoversWinOnlyWhenThreeAreLeft(bool threeLeft)
        {
            Lovers(5, new[] { 1 }, 0, 2);
            Lobby.SetOption(CustomOptionId.LoversModifier, 1);
            Player(1).MurderPlayer(Player(3));
            // Five players start; killing 3 and 4 leaves 0, 1 and 2, the two lovers plus the
            // impostor.
            if (threeLeft) Player(1).MurderPlayer(Player(4));

            EndGameManager end = Lobby.End();

            Assert.Equal(threeLeft, end.WinText.Text == "恋人胜利");
            Assert.Equal(!threeLeft, Player(1).JCLEEAHKPKG.CIDDOFDJHJH);
        }

        [Fact]
        public void LoverToggleSwitchesTheChannelOfAnImpostorLover()
        {
            // Player 0 is both impostor and lover, the case where the toggle appears.
            ChatController chat = OpenChat(new[] { 0 }, 0, 2);
            string before = ChatPatches.chatToggleText.Text;

            ChatPatches._LoverToggleButton.GetComponent<ButtonBehavior>().OnClick.Invoke();
            chat.Update();

            Assert.True(ChatPatches._LoverToggleButton.activeSelf);
            // The click must flip the label to whichever of the two channel names it did not show
            // before.
            Assert.Equal(new[] { "内鬼私聊", "恋人私聊" }.Single(l => l != before), ChatPatches.chatToggleText.Text);
        }

        [Fact]
        public void ChatLabelWorksBeforeTheToggleSpriteLoadsAndTheSpriteFollows()
        {
            Lovers(4, new[] { 0 });
            // Removing the sprite and destroying the button makes the next update rebuild the
            // label without a sprite.
            CustomSprites._Sprites.Remove(SpriteName.LoverToggleButton, out Sprite sprite);
            Object.Destroy(ChatPatches._LoverToggleButton);

            Lobby.Hud.Chat.Update();
            Assert.Equal("内鬼私聊", ChatPatches.chatToggleText.Text);
            CustomSprites._Sprites.Add(SpriteName.LoverToggleButton, sprite);
            Lobby.Hud.Chat.Update();

            // Once the sprite is back, an update sets that same sprite instance on the toggle
            // renderer.
            Assert.Same(sprite, ChatPatches._LoverToggleRenderer.sprite);
        }

        /// <summary>
        /// An impostor sender gets the !IMP prefix, a lover sender gets !LOV, and a player in
        /// neither group sends plain text.
        /// </summary>
        [Theory]
        [InlineData(new[] { 0 }, new int[0], "!IMPhi", "Player0: <color=red>内鬼频道: </color>hi")]
        [InlineData(new[] { 1 }, new[] { 0, 2 }, "!LOVhi", "Player0: <color=#FF5EDCFF>恋人频道: </color>hi")]
        [InlineData(new[] { 1 }, new int[0], "hi", "Player0: hi")]
        public void SendChatPrefixesTheChannel(int[] impostors, int[] lovers, string sent, string line)
        {
            ChatController chat = OpenChat(impostors, lovers);
            chat.TextArea.SetText("hi");
            int count = AmongUsClient.Instance.SentRpcs.Count;

            chat.SendChat();

            // The RPC carries the prefixed text, while the local chat line shows the coloured
            // channel tag instead of the prefix.
            Assert.Equal(sent, Hazel.MessageReader.Get(Host.SentSince(count).Single().Bytes).ReadString());
            Assert.Equal(new[] { line }, chat.Lines);
            // The channel label stays enabled only after a channel message.
            Assert.Equal(sent != "hi", ChatPatches.chatToggleText.enabled);
        }

        /// <summary>
        /// Local player 0 sees a channel line only when in that channel; as a crewmate, or outside
        /// the couple, the line is dropped.
        /// </summary>
        [Theory]
        [InlineData(new[] { 0, 1 }, new int[0], 1, "!IMPhi", "Player1: <color=red>内鬼频道: </color>hi")]
        [InlineData(new[] { 1 }, new int[0], 1, "!IMPhi", null)]
        [InlineData(new[] { 1 }, new[] { 0, 2 }, 2, "!LOVhi", "Player2: <color=#FF5EDCFF>恋人频道: </color>hi")]
        [InlineData(new[] { 1 }, new[] { 2, 3 }, 2, "!LOVhi", null)]
        public void ChannelLinesShowOnlyToMembers(int[] impostors, int[] lovers, int sender, string text, string line)
        {
            ChatController chat = OpenChat(impostors, lovers);

            chat.AddChat(Player(sender), text);

            Assert.Equal(line == null ? new string[0] : new[] { line }, chat.Lines);
        }

        [Fact]
        public void CommsFadeRunsOnWhenABodysPlayerHasLeft()
        {
            Host.CreateLobby(3);
            Lobby.StartMatch(1);
            // Player 2 is killed and then removed from the player list while the body stays.
            Player(1).MurderPlayer(Player(2));
            PlayerControl.AllPlayerControls.Remove(Player(2));

            Lobby.Add<MapRoom>("MapRoom").SabotageComms();
            Fade();

            // The fade still completes and blanks player 0's name despite the body whose player is
            // gone.
            Assert.Equal("", Player(0).nameText.Text);
        }

        [Fact]
        public void CommsSabotageTurnsEveryoneGreyAndNamelessUntilFixed()
        {
            Host.CreateLobby(3);
            Lobby.StartMatch(1);
            Player(1).MurderPlayer(Player(2));
            Color grey = CommsAnonymity._AnonymousGrey;

            Lobby.Add<MapRoom>("MapRoom").SabotageComms();
            Fade();

            // Every player must have the grey body, an empty name and a hat front layer with alpha
            // 0.
            Assert.All(Lobby.Players, p => Assert.Equal((grey, "", 0f), (BodyColor(p.LNMJKMLHMIM), p.nameText.Text, p.HatRenderer.FrontLayer.color.a)));
            // The dead body is checked within 0.02 of grey instead of for exact equality.
            Assert.True(Off(grey, BodyColor(Object.FindObjectOfType<DeadBody>().GetComponent<SpriteRenderer>())) < 0.02f);
            // Comms are fixed: the ship takes the FixComms task back.
            foreach (PlayerControl player in Lobby.Players)
                player.RemoveTask(player.myTasks.First(t => t.TaskType == CBFIAGIGOFA.FixComms));
            Fade();
            // After fixing, names come back and body colours return to within 0.02 of each
            // player's own colour.
            Assert.All(Lobby.Players, p => Assert.True(p.nameText.Text == p.JCLEEAHKPKG.JCLLONBMJCP && Off(Colour(p), BodyColor(p.LNMJKMLHMIM)) < 0.02f));
        }
    }
}
