/*
 * Covers a match from dealing to the end screen. It checks roles and lovers sent in call 143, task
 * lines, the intro team, name colours, ship start and destroy, HUD buttons, delayed actions,
 * winners, meeting tags, the sheriff's cooldown, light radius, reporting and task counts. The
 * helpers read the plug-in's static tables directly: role holders and role info, the lovers, and
 * Shown, the custom buttons whose kill-button object is active. Each test begins with
 * Host.CreateLobby.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TownOfImpostors.Classes;
using TownOfImpostors.Consumers;
using TownOfImpostors.Example;
using TownOfImpostors.Exporters;
using TownOfImpostors.Models;
using TownOfImpostors.Properties;
using TownOfImpostors.Shared;
using TownOfImpostors.Tasks;
using TownOfImpostors.Writers;
using UnityEngine;
using Xunit;
using static TownOfImpostors.Exporters.RoleId;
using static TownOfImpostors.Shared.CustomButtonManager;
using static TownOfImpostors.Tests.Host;
using static TownOfImpostors.Writers.CustomOptionId;

namespace TownOfImpostors.Tests
{
    public class MatchTests
    {
        private static List<byte> Holders(RoleId role) => RoleRegistry.roles[role].m_PlayerIds;
        private static RoleRegistry.RoleInfo Info(RoleId role) => RoleRegistry.roles[role].m_Info;
        private static List<byte> Lovers => RoleRegistry.m_Modifiers[ModifierId.Lover].playerIds;
        private static string TaskText(int index) => ((ImportantTextTask)Player(0).myTasks[index]).Text;
        /// <summary>
        /// Positive while the moment lies ahead; it is measured against UtcNow, so the moments
        /// passed in are UTC. A cooldown start 5.5 seconds ahead gives about 5.5.
        /// </summary>
        private static double SecondsUntil(DateTime moment) => (moment - DateTime.UtcNow).TotalSeconds;
        private static IEnumerable<string> Winners => TempData.winners.Select(w => w.PlayerName);
        private static List<CustomButton> Shown => m_AllButtons.Where(b => b.m_KillButton.gameObject.activeSelf).ToList();

        /// <summary>
        /// Deals one impostor and groups the (role, player) pairs so that several players can share
        /// a role, as in (Agent, 0) and (Agent, 2).
        /// </summary>
        private static void Start(int impostor, params (RoleId Role, int Player)[] roles)
            => Host.StartMatch(new[] { impostor }, roles.GroupBy(r => r.Role).ToDictionary(g => g.Key, g => g.Select(r => r.Player).ToArray()));

        /// <summary>
        /// Player 2 is flagged with FGNJJFABIHJ and gets nothing, the sheriff goes to player 0, and
        /// the lovers are 0 and 1. The host's deal is then wiped and replayed from its 143 message
        /// alone, which must rebuild every role's holders and the lovers in the same order.
        /// </summary>
        [Fact]
        public void HostDealsRolesAndLoversAndReceiverGetsTheSame()
        {
            Host.CreateLobby(3);
            Lobby.SetOption(SheriffChance, 100);
            Lobby.SetOption(LoversModifier, 1);
            Player(2).JCLEEAHKPKG.FGNJJFABIHJ = true;
            int sent = AmongUsClient.Instance.SentRpcs.Count;

            Lobby.DealImpostors(1);

            Assert.Equal(new byte[] { 0 }, Holders(Sheriff));
            Assert.Equal(new byte[] { 0, 1 }, Lovers.OrderBy(id => id));
            var dealt = RoleRegistry.roles.ToDictionary(r => r.Key, r => r.Value.m_PlayerIds.ToList());
            var lovers = Lovers.ToList();
            RoleRegistry.ClearAllRoles();
            Host.Receive(143, Host.SentSince(sent).Single(m => m.CallId == 143).Bytes);
            Assert.All(dealt, r => Assert.Equal(r.Value, Holders(r.Key)));
            Assert.Equal(lovers, Lovers);
        }

        /// <summary>
        /// Only players 0 and 2 may hold the role, since 3 and 4 are flagged. Five copies at chance
        /// 100 still give two sheriffs, because only two players qualify, and chance 0 gives none.
        /// Distinct counts players, so a player holding two copies counts once.
        /// </summary>
        [Theory]
        [InlineData(1, 100, 1)]
        [InlineData(5, 100, 2)]
        [InlineData(2, 0, 0)]
        public void DealGivesEachCopyThatPassesItsChanceToOneLivingConnectedCrewmate(byte count, byte chance, int sheriffs)
        {
            Host.CreateLobby(5);
            Lobby.SetOption(SheriffCount, count);
            Lobby.SetOption(SheriffChance, chance);
            Player(3).JCLEEAHKPKG.GBPMEHJFECK = true;
            Player(4).JCLEEAHKPKG.FGNJJFABIHJ = true;

            Lobby.DealImpostors(1);

            Assert.Equal(sheriffs, Holders(Sheriff).Distinct().Count());
            Assert.Subset(new HashSet<byte> { 0, 2 }, Holders(Sheriff).ToHashSet());
            Assert.Empty(Lovers);
        }

        /// <summary>
        /// With 0 and 2 as the last arguments, player 0's task list opens with the lover line
        /// naming Player2, then the Jester's task text, then the fake-task header.
        /// </summary>
        [Fact]
        public void SetTasksPutsLoverLineRoleDescriptionAndFakeTaskLineFirst()
        {
            Host.CreateLobby(3);

            Host.StartMatch(new[] { 1 }, new() { { Jester, new[] { 0 } } }, 0, 2);

            Assert.Equal("[FF5EDCFF]相恋对象[FFFFFFFF] Player2\n", TaskText(0));
            Assert.Equal(Info(Jester).m_TaskText + "\n", TaskText(1));
            Assert.Equal("[FFFFFFFF]假任务:[FFFFFFFF]", TaskText(2));
        }

        /// <summary>
        /// Builds the intro coroutine by hand with players 0, 2 and 3 as the team and runs its
        /// first step with one MoveNext. A Jester or Arsonist is left with a team of one and a
        /// Sheriff keeps all three; the title shows the role's name and colour.
        /// </summary>
        [Theory]
        [InlineData(Jester, 1)]
        [InlineData(Arsonist, 1)]
        [InlineData(Sheriff, 3)]
        public void IntroShowsJesterAndArsonistOnlyThemselvesAsTeam(RoleId role, int teamSize)
        {
            Host.CreateLobby(4);
            Start(1, (role, 0));
            var intro = new IntroCutscene.MDIMNFHLFBN { __4__this = Lobby.Add<IntroCutscene>("IntroCutscene") };
            foreach (int i in new[] { 0, 2, 3 }) intro.yourTeam.Add(Player(i));

            intro.MoveNext();

            Assert.Equal(teamSize, intro.yourTeam.Count);
            Assert.Equal(Info(role)._Name, intro.__4__this.Title.Text);
            Assert.Equal(Info(role).color, intro.__4__this.Title.Color);
        }

        /// <summary>
        /// Players 0 and 2 are Agents and player 3 is the Sheriff. Seen by player 0, player 2's
        /// name takes the Agent colour only with SameRolesKnowEachOther on, and player 3's takes
        /// the Sheriff colour only with ShowSheriff on; otherwise both names are white.
        /// </summary>
        [Theory]
        [InlineData(0, 0)]
        [InlineData(1, 0)]
        [InlineData(0, 1)]
        public void NameColoursFollowShowSheriffAndSameRolesKnowEachOther(byte showSheriff, byte sameRoles)
        {
            Host.CreateLobby(4);
            Lobby.SetOption(ShowSheriff, showSheriff);
            Lobby.SetOption(SameRolesKnowEachOther, sameRoles);

            Start(1, (Agent, 0), (Agent, 2), (Sheriff, 3));

            Assert.Equal(sameRoles == 1 ? Info(Agent).color : Color.white, Player(2).nameText.Color);
            Assert.Equal(showSheriff == 1 ? Info(Sheriff).color : Color.white, Player(3).nameText.Color);
        }

        /// <summary>
        /// Starting the ship stores the Jester's player and the Arsonist's data and finds four
        /// consoles and four buttons under the same four names. The disguise cooldown starts at 15
        /// seconds, and the sheriff's cooldown start lies 5 to 6 seconds ahead.
        /// </summary>
        [Fact]
        public void ShipStartFindsJesterArsonistConsolesAndStartsCooldowns()
        {
            Host.CreateLobby(4);

            Start(1, (Jester, 2), (Arsonist, 3));

            Assert.Equal(Player(2), JesterRole._Jester);
            Assert.Equal(Player(3).JCLEEAHKPKG, ArsonistRole.m_ArsonistInfo);
            string[] consoles = { "task_cams", "SurvLogConsole", "panel_vitals", "MapConsole" };
            Assert.Equal(consoles.Concat(consoles), new Component[] { AgentConsoles.camerasConsole, AgentConsoles._DoorLogsConsole, AgentConsoles.vitalsConsole, AgentConsoles.adminConsole,
                AgentConsoles._CamerasButton, AgentConsoles.m_DoorLogsButton, AgentConsoles._VitalsButton, AgentConsoles._AdminButton }.Select(c => c.name));
            Assert.Equal(15f, disguiseButton._CooldownTimer);
            Assert.InRange(SecondsUntil(SheriffKillState.killCooldownStart), 5.0, 6.0);
        }

        /// <summary>
        /// Fills the tables with a sheriff, lovers, a kill and a 5-second delayed action. OnDestroy
        /// must then leave every per-match table empty and the cameras console null.
        /// </summary>
        [Fact]
        public void ShipOnDestroyLeavesEveryPerMatchTableEmpty()
        {
            Host.CreateLobby(4);
            Host.StartMatch(new[] { 1 }, new() { { Sheriff, new[] { 0 } } }, 0, 2);
            Player(1).MurderPlayer(Player(3));
            HudManagerPatches.m_DelayedActions.Add(1, new HudManagerPatches.DelayedAction { m_Delay = 5f, m_Callback = () => { } });

            Lobby.Ship.OnDestroy();

            Assert.All(RoleRegistry.roles.Values, r => Assert.Empty(r.m_PlayerIds));
            Assert.All(buttonGroups.Values, Assert.Empty);
            Assert.All(new System.Collections.IEnumerable[] { Lovers, m_AllButtons, HudManagerPatches.m_DelayedActions,
                Definitions.DetectiveClues.deadPlayers, CommsAnonymity._BodyRenderers, DisguiseState.originalLooks }, Assert.Empty);
            Assert.Null(AgentConsoles.camerasConsole);
        }

        /// <summary>
        /// There are 21 custom buttons, each parented to the HUD and showing the sprite its
        /// _SpriteName picks.
        /// </summary>
        [Fact]
        public void HudStartBuildsEveryButtonFromTheKillButton()
        {
            Host.CreateLobby(3);

            Assert.Equal(21, m_AllButtons.Count);
            Assert.All(m_AllButtons, b => Assert.Equal(Lobby.Hud.transform, b.m_KillButton.transform.parent));
            Assert.All(m_AllButtons, b => Assert.Same(CustomSprites._Sprites[b._SpriteName], b.m_KillButton.renderer.sprite));
        }

        /// <summary>
        /// Each row may show buttons of one category only, and the Sheriff row shows none.
        /// </summary>
        [Theory]
        [InlineData(Crewmate, ButtonCategory.Impostors)]
        [InlineData(Doctor, ButtonCategory.Doctors)]
        [InlineData(Agent, ButtonCategory.Agents)]
        [InlineData(Arsonist, ButtonCategory.Arsonists)]
        [InlineData(Trickster, ButtonCategory.Tricksters)]
        [InlineData(Sheriff, null)]
        public void HudUpdateShowsButtonsOnlyToTheirRole(RoleId role, ButtonCategory? category)
        {
            Host.CreateLobby(3);
            // Crewmate: player 0 has no role of the plug-in and is the impostor.
            if (role == Crewmate) Start(0, (Sheriff, 2));
            else Start(1, (role, 0));

            Lobby.Frame();

            Assert.Equal(category != null, Shown.Any());
            Assert.All(Shown, b => Assert.Equal(category, b.buttonCategory));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void HudUpdateHidesEveryButtonFromTheDeadAndInMeetings(bool dead)
        {
            Host.CreateLobby(3);
            Start(0, (Sheriff, 2));
            // Either exiled or in a meeting that player 0 called, the impostor sees no custom
            // buttons.
            if (dead) Player(0).Die(KAPJFCMEBJE.Exile);
            else Lobby.Report(Player(0), null);

            Lobby.Frame();

            Assert.Empty(Shown);
        }

        /// <summary>
        /// After one second, six impostor buttons are enabled, labelled 1, 2, 3, 4, Z and X, and
        /// each label ends with its hotkey's name. Offsets fill rows of four, (0, 0) to (3, 0) and
        /// then (0, 1) and (1, 1). The disguise cooldown drops from 15 to 14, and its timer text
        /// shows "14".
        /// </summary>
        [Fact]
        public void HudUpdateLaysOutGroupsWithHotkeysAndCountsCooldownsDown()
        {
            Host.CreateLobby(3);
            Start(0, (Sheriff, 2));

            Lobby.Frame(1f);

            var enabled = buttonGroups[ButtonGroup.Impostor].Where(b => b.ButtonEnabled()).ToList();
            Assert.Equal("1234ZX", string.Concat(enabled.Select(b => b.hotkeyLabel.Text)));
            Assert.All(enabled, b => Assert.EndsWith(b.hotkeyLabel.Text, b.hotkey.ToString()));
            Assert.Equal(new[] { (0f, 0f), (1f, 0f), (2f, 0f), (3f, 0f), (0f, 1f), (1f, 1f) }, enabled.Select(b => (b.buttonOffset.x, b.buttonOffset.y)));
            Assert.Equal(14f, disguiseButton._CooldownTimer);
            Assert.Equal("14", disguiseButton.m_KillButton.TimerText.Text);
        }

        /// <summary>
        /// With a delay of 0.5, nothing has run after 0.3 seconds and one run has happened by 0.6.
        /// The action is then removed, so the frame at 0.9 does not run it again.
        /// </summary>
        [Fact]
        public void HudUpdateRunsDelayedActionsOnceTheirTimeHasPassed()
        {
            Host.CreateLobby(3);
            int runs = 0;
            HudManagerPatches.m_DelayedActions.Add(7, new HudManagerPatches.DelayedAction { m_Delay = 0.5f, m_Callback = () => runs++ });
            Lobby.Frame(0.3f);
            Assert.Equal(0, runs);

            Lobby.Frame(0.3f);
            Lobby.Frame(0.3f);

            Assert.Equal(1, runs);
            Assert.Empty(HudManagerPatches.m_DelayedActions);
        }

        /// <summary>
        /// In the Jester row the Jester, player 2, is exiled. In the Arsonist row the impostor
        /// kills player 0 and is then exiled. Either way player 2 alone wins, with the role's
        /// banner and its colour on the text and the bar.
        /// </summary>
        [Theory]
        [InlineData(Jester, 2, "小丑胜利")]
        [InlineData(Arsonist, 1, "纵火犯胜利")]
        public void EndScreenMakesTheWinningJesterOrArsonistTheOnlyWinner(RoleId role, int exiled, string banner)
        {
            Host.CreateLobby(3);
            Start(1, (role, 2));
            if (role == Arsonist) Player(1).MurderPlayer(Player(0));
            Lobby.Exile(Lobby.Report(Player(2), null), Player(exiled));

            EndGameManager end = Lobby.End();

            Assert.Equal(new[] { "Player2" }, Winners);
            Assert.Equal(banner, end.WinText.Text);
            Assert.Equal(Info(role).color, end.WinText.Color);
            Assert.Equal(Info(role).color, end.BackgroundBar.material.color);
        }

        /// <summary>
        /// Impostor 1 kills sheriff 3, leaving three players, so lovers 0 and 2 are the only
        /// winners under the lovers' banner and colour.
        /// </summary>
        [Fact]
        public void EndScreenMakesTheTwoLoversTheOnlyWinnersWhenThreeAreLeft()
        {
            Host.CreateLobby(4);
            Lobby.SetOption(LoversModifier, 1);
            Host.StartMatch(new[] { 1 }, new() { { Sheriff, new[] { 3 } } }, 0, 2);
            Player(1).MurderPlayer(Player(3));

            EndGameManager end = Lobby.End();

            Assert.Equal(new[] { "Player0", "Player2" }, Winners);
            Assert.Equal("恋人胜利", end.WinText.Text);
            Assert.Equal(RoleRegistry.m_Modifiers[ModifierId.Lover]._Color, end.WinText.Color);
        }

        /// <summary>
        /// Exiling impostor 1 lets the crew win, but player 2, who holds the Jester or Arsonist
        /// role, is dropped from the winners. That leaves Player0 and Player3 under the banner
        /// "Victory".
        /// </summary>
        [Theory]
        [InlineData(Jester)]
        [InlineData(Arsonist)]
        public void EndScreenTakesALosingJesterOrArsonistOffTheWinners(RoleId role)
        {
            Host.CreateLobby(4);
            Start(1, (role, 2));
            Lobby.Exile(Lobby.Report(Player(0), null), Player(1));

            EndGameManager end = Lobby.End();

            Assert.Equal(new[] { "Player0", "Player3" }, Winners);
            Assert.Equal("Victory", end.WinText.Text);
        }

        /// <summary>
        /// Player 0, a Doctor, sees its own role tag. The sheriff's name is tagged only with
        /// ShowSheriff 1, and players 1 and 2 stay plain.
        /// </summary>
        [Theory]
        [InlineData(0, "Player3")]
        [InlineData(1, "Player3 [FFA100FF](警长)[FFFFFFFF]")]
        public void MeetingTagsOwnRoleAndTheSheriffPerShowSheriff(byte showSheriff, string sheriffName)
        {
            Host.CreateLobby(4);
            Lobby.SetOption(ShowSheriff, showSheriff);
            Start(1, (Doctor, 0), (Sheriff, 3));
            MeetingHud meeting = Lobby.Report(Player(0), null);

            meeting.Update();

            Assert.True(MeetingHudPatches.inMeeting);
            Assert.Equal(new[] { "Player0 [2142FFFF](医生)[FFFFFFFF]", "Player1", "Player2", sheriffName }, meeting.DHCOPOOJCLN.Select(a => a.NameText.Text));
        }

        /// <summary>
        /// Receiving 147 with bytes 1 and 0 makes player 1 show Player0's name, and 154 with byte 1
        /// adds a decoy. The meeting intro restores player 1's name and removes the decoy.
        /// </summary>
        [Fact]
        public void MeetingIntroRemovesDecoysAndDisguises()
        {
            Host.CreateLobby(3);
            Start(1, (Sheriff, 2));
            Host.Receive(147, new byte[] { 1, 0 });
            Host.Receive(154, new byte[] { 1 });
            Assert.Equal("Player0", Player(1).nameText.Text);
            Assert.Single(DecoyManager._Decoys);
            MeetingHud meeting = Lobby.Report(Player(0), null);

            // The game runs the meeting intro when the meeting opens.
            meeting.StartCoroutine(meeting.CoIntro(Player(0).JCLEEAHKPKG, null));

            Assert.Equal("Player1", Player(1).nameText.Text);
            Assert.Empty(DecoyManager._Decoys);
        }

        /// <summary>
        /// Closing the meeting clears inMeeting and moves the sheriff's cooldown start 7 to 8
        /// seconds ahead.
        /// </summary>
        [Fact]
        public void ClosingAMeetingDelaysTheSheriffByEightSeconds()
        {
            Host.CreateLobby(3);
            Start(1, (Sheriff, 0));
            MeetingHud meeting = Lobby.Report(Player(0), null);

            meeting.Close();

            Assert.False(MeetingHudPatches.inMeeting);
            Assert.InRange(SecondsUntil(SheriffKillState.killCooldownStart), 7.0, 8.0);
        }

        /// <summary>
        /// Player 0 is killed in every row. In a meeting the radius is 0. Outside one, with ghost
        /// vision on it is 2.5, half the 5 of the last row, which matches the crew light of 0.5 set
        /// here.
        /// </summary>
        [Theory]
        [InlineData(true, 1, 0f)]
        [InlineData(false, 1, 2.5f)]
        [InlineData(false, 0, 5f)]
        public void LightRadiusIsZeroInMeetingsAndCrewVisionForDeadCrewWithGhostVision(bool meeting, byte ghostVision, float radius)
        {
            Host.CreateLobby(3);
            Lobby.SetOption(GhostsUseCrewmateVision, ghostVision);
            PlayerControl.GameOptions.OJCJDCMDKKC = 0.5f;
            Start(1, (Sheriff, 2));
            Player(1).MurderPlayer(Player(0));
            if (meeting) Lobby.Report(Player(2), Player(0));

            Assert.Equal(radius, Lobby.Ship.CalculateLightRadius(Player(0).JCLEEAHKPKG));
        }

        /// <summary>
        /// With reporting disabled the body stays, no 151 goes out and the report button is hidden.
        /// With reporting allowed, all three go the other way.
        /// </summary>
        [Theory]
        [InlineData(1, false)]
        [InlineData(0, true)]
        public void DisableBodyReportingRefusesTheReportAndHidesTheReportButton(byte disabled, bool reported)
        {
            Host.CreateLobby(3);
            Lobby.SetOption(DisableBodyReporting, disabled);
            Start(1, (Sheriff, 2));
            Player(1).MurderPlayer(Player(2));
            int sent = AmongUsClient.Instance.SentRpcs.Count;

            Player(0).CmdReportDeadBody(Player(2).JCLEEAHKPKG);
            Lobby.Frame();

            Assert.Equal(reported, UnityEngine.Object.FindObjectOfType<DeadBody>() == null);
            Assert.Equal(reported, Host.SentSince(sent).Any(m => m.CallId == 151));
            Assert.Equal(reported, Lobby.Hud.ReportButton.gameObject.activeSelf);
        }

        /// <summary>
        /// With players 2 and 3 as Jester and Arsonist, the total is 4 and neither player has
        /// CIDDOFDJHJH set.
        /// </summary>
        [Fact]
        public void TaskCountLeavesJesterAndArsonistTasksOut()
        {
            Host.CreateLobby(5);
            Start(1, (Jester, 2), (Arsonist, 3));

            GameData.Instance.RecomputeTaskCounts();

            Assert.Equal(4, GameData.Instance.TotalTasks);
            Assert.False(Player(2).JCLEEAHKPKG.CIDDOFDJHJH || Player(3).JCLEEAHKPKG.CIDDOFDJHJH);
        }
    }
}
