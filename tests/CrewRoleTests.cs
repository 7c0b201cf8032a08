/*
 * Tests the Sheriff, Doctor, Agent, Detective, Plumber and Informant roles in the example lobby.
 * Each test starts a match through Match, which creates a lobby through Host and starts it with
 * one impostor and one player for each listed role. The test then drives frames, key presses,
 * button clicks or received RPCs, and checks deaths, positions, sprites, chat lines and sent RPCs.
 * The arming helpers return AmongUsClient.Instance.SentRpcs.Count so Sent and SentSince look only
 * at messages sent after setup. Every test builds its own match first because the plug-in keeps
 * its state in statics.
 */
using System;
using System.Linq;
using TownOfImpostors.Example;
using TownOfImpostors.Exporters;
using TownOfImpostors.Shared;
using TownOfImpostors.Writers;
using UnityEngine;
using Xunit;
using static TownOfImpostors.Exporters.RoleId;
using static TownOfImpostors.Shared.CustomButtonManager;
using static TownOfImpostors.Tests.Host;
using static TownOfImpostors.Writers.CustomOptionId;
using Object = UnityEngine.Object;

namespace TownOfImpostors.Tests
{
    public class CrewRoleTests
    {
        /// <summary>
        /// True when a message sent after the first since messages has this call id and exactly
        /// these bytes in this order; a message with extra bytes does not match.
        /// </summary>
        private static bool Sent(int since, byte callId, params byte[] bytes) => Host.SentSince(since).Any(m => m.CallId == callId && m.Bytes.SequenceEqual(bytes));

        /// <summary>
        /// The expected name colour is read from the role registry, so the colour checks follow
        /// whatever the registry holds.
        /// </summary>
        private static Color RoleColour(RoleId role) => Classes.RoleRegistry.roles[role].m_Info.color;

        private static void Match(int players, int impostor, params (RoleId Role, int Player)[] roles)
        {
            Host.CreateLobby(players);
            // ToDictionary throws if a role is listed twice, so each role in a match goes to
            // exactly one player.
            Host.StartMatch(new[] { impostor }, roles.ToDictionary(r => r.Role, r => new[] { r.Player }));
        }

        // Sheriff 0, impostor 1, the role on 2; the 25 s cooldown is over and the target in kill range.
        private static int ArmSheriff(int target, RoleId role = Jester)
        {
            Match(4, 1, (Sheriff, 0), (role, 2));
            // Twenty-six seconds back clears the 25 s cooldown by one second; the cooldown test
            // sets 20 s to stay inside it.
            SheriffKillState.killCooldownStart = DateTime.UtcNow.AddSeconds(-26);
            Place(target, 1f);
            // Player 3 has no custom role, and the misfire test shoots this plain crewmate.
            return AmongUsClient.Instance.SentRpcs.Count;
        }

        /// <summary>
        /// Target 1 is the impostor and is always shot. Target 2 holds the Jester or the Arsonist
        /// and is shot only when its CanKill option is 1. With option 0 the Sheriff dies instead.
        /// </summary>
        [Theory]
        [InlineData(1, Jester, CanKillJester, 1)]
        [InlineData(2, Jester, CanKillJester, 1)]
        [InlineData(2, Arsonist, CanKillArsonist, 1)]
        [InlineData(2, Arsonist, CanKillArsonist, 0)]
        public void SheriffQKeyShootsImpostorOrPerOptionJesterOrArsonistWithRpc146(int target, RoleId role, CustomOptionId option, byte value)
        {
            int sent = ArmSheriff(target, role);
            Lobby.SetOption(option, value);
            // With this option off, the result for the Jester or Arsonist depends only on that
            // role's own option.
            Lobby.SetOption(SheriffCanKillNonImpostors, 0);

            Lobby.Frame(0.1f, KeyCode.Q);

            Assert.Equal(value == 1, Host.IsDead(target));
            Assert.Equal(value == 0, Host.IsDead(0));
            // RPC 146 carries the killer and then the victim. A shot sends (0, target); a misfire
            // sends (0, 0), the Sheriff killing himself.
            Assert.True(Sent(sent, 146, 0, (byte)(value == 1 ? target : 0)));
            // After the frame the kill button shows the Shoot sprite from the custom sprite table.
            Assert.Equal(Models.CustomSprites._Sprites[SpriteName.Shoot], Lobby.Hud.KillButton.renderer.sprite);
        }

        [Theory]
        [InlineData(1)]
        [InlineData(0)]
        public void SheriffKillButtonMisfireKillsSheriffAndCrewmatePerSheriffCanKillNonImpostors(byte option)
        {
            int sent = ArmSheriff(3);
            Lobby.SetOption(SheriffCanKillNonImpostors, option);

            Lobby.Frame();
            // This invokes the button's PassiveButton OnClick, the same path Host.Click takes.
            Lobby.Hud.KillButton.GetComponent<PassiveButton>().OnClick.Invoke();

            Assert.True(Host.IsDead(0));
            // The crewmate dies as well only when the option is 1. The Sheriff dies and sends (0,
            // 0) in both cases.
            Assert.Equal(option == 1, Host.IsDead(3));
            Assert.True(Sent(sent, 146, 0, 0));
        }

        [Fact]
        public void SheriffShootsNobodyWhileCoolingDownOrOutOfKillRange()
        {
            int sent = ArmSheriff(1);
            // Twenty seconds is inside the 25 s cooldown, so this first Q press does nothing.
            SheriffKillState.killCooldownStart = DateTime.UtcNow.AddSeconds(-20);
            Lobby.Frame(0.1f, KeyCode.Q);
            SheriffKillState.killCooldownStart = DateTime.UtcNow.AddSeconds(-26);
            // The cooldown is now clear, but the target moves to x 2, which is out of range for
            // the second press.
            Place(1, 2f);

            Lobby.Frame(0.1f, KeyCode.Q);

            Assert.False(Host.IsDead(1) || Host.IsDead(0));
            Assert.DoesNotContain(Host.SentSince(sent), m => m.CallId == 146);
        }

        [Fact]
        public void SheriffKillRpcRepeatsTheKillOnAReceiver()
        {
            Match(4, 1, (Sheriff, 2));

            // The message names player 2 as killer and player 1 as victim. The receiver carries
            // out that kill as sent, so the impostor dies and the Sheriff lives.
            Host.Receive(146, new byte[] { 2, 1 });

            Assert.True(Host.IsDead(1));
            Assert.False(Host.IsDead(2));
        }

        [Fact]
        public void ShotJesterWinsWithJesterWinsFromSheriffKill()
        {
            // Target 2 holds the default Jester role.
            ArmSheriff(2);
            Lobby.SetOption(JesterWinsFromSheriffKill, 1);

            Lobby.Frame(0.1f, KeyCode.Q);
            EndGameManager end = Lobby.End();

            // The shot Jester survives while impostor 1 and crewmate 3 die, and the end screen
            // shows the Jester win text.
            Assert.False(Host.IsDead(2));
            Assert.True(Host.IsDead(1) && Host.IsDead(3));
            Assert.Equal("小丑胜利", end.WinText.Text);
        }

        /// <summary>
        /// Returns null when no body exists and throws if there is more than one.
        /// </summary>
        private static DeadBody Body() => Object.FindObjectsOfType<DeadBody>().SingleOrDefault();

        // Doctor 0 at x next to the body of player 2, in the room, with cooldowns over.
        private static int DoctorNextToBody(float x = 0f, SystemTypes? room = SystemTypes.MedBay)
        {
            Match(4, 1, (Doctor, 0));
            Place(0, x);
            // The body lies half a unit from the Doctor.
            Place(2, x + 0.5f);
            Host.Player(1).MurderPlayer(Host.Player(2));
            // When a room is given, a new room with that id becomes the room tracker's last room.
            // A null room leaves the tracker as it is.
            if (room != null) (Lobby.Hud.roomTracker.LastRoom = Lobby.Add<PlainShipRoom>("Room")).RoomId = room.Value;
            // A single 31 s frame runs out the Doctor's cooldowns.
            Lobby.Frame(31f);
            return AmongUsClient.Instance.SentRpcs.Count;
        }

        [Fact]
        public void DoctorDragsABodyThatFollowsHimUntilDropped()
        {
            int sent = DoctorNextToBody();

            Click(_DoctorDragButton);
            Place(0, 5f, 1f);
            Lobby.Frame();
            Click(m_DoctorDropButton);
            Place(0, 8f);
            Lobby.Frame();

            // The body stays where the Doctor dropped it at (5, 1), not where he walked afterwards
            // at x 8.
            Assert.Equal(new Vector3(5f, 1f, 0f), Body().transform.position);
            // Dragging sends 140 with (Doctor 0, body 2); dropping sends 141 with only the Doctor.
            Assert.True(Sent(sent, 140, 0, 2));
            Assert.True(Sent(sent, 141, 0));
        }

        [Fact]
        public void DoctorReviveTakesDoctorReviveTimeAndBringsThePlayerBackAtTheDoctor()
        {
            int sent = DoctorNextToBody();
            // With a 2 s revive, player 2 is still dead after 1 s and alive after 2.5 s.
            Lobby.SetOption(DoctorReviveTime, 2);

            Click(reviveButton);
            Lobby.Frame(1f);
            Assert.True(Host.IsDead(2));
            Lobby.Frame(1.5f);

            Assert.False(Host.IsDead(2));
            Assert.Equal(Host.Player(0).transform.position, Host.Player(2).transform.position);
            Assert.Null(Body());
            // RPC 142 lists the revived player before the Doctor, the reverse of the order in 140.
            Assert.True(Sent(sent, 142, 2, 0));
            Assert.True(reviveButton.IsOnCooldown());
        }

        [Fact]
        public void ReviveMessageBringsBackAPlayerWhoseBodyIsGone()
        {
            DoctorNextToBody();
            // The body is destroyed first, yet the received message still revives player 2.
            Object.Destroy(Body().gameObject);

            Receive(142, new byte[] { 2, 0 });

            Assert.False(Host.IsDead(2));
        }

        /// <summary>
        /// MedBay always allows the revive. In the Laboratory the Doctor at x 20 succeeds while x 0
        /// fails, so his position inside that room decides it. With the option at 0, no room is
        /// needed.
        /// </summary>
        [Theory]
        [InlineData(1, SystemTypes.MedBay, 0f, true)]
        [InlineData(1, SystemTypes.Laboratory, 20f, true)]
        [InlineData(1, SystemTypes.Laboratory, 0f, false)]
        [InlineData(0, null, 0f, true)]
        public void MedbayReviveOnlyNeedsMedicalRoomsOrTheLaboratoryScanner(byte option, SystemTypes? room, float x, bool revived)
        {
            DoctorNextToBody(x, room);
            Lobby.SetOption(MedbayReviveOnly, option);

            Click(reviveButton);
            Lobby.Frame();

            Assert.Equal(revived, !Host.IsDead(2));
        }

        [Theory]
        [InlineData(1)]
        [InlineData(0)]
        public void ReviveFailsWhenDoctorWalksAwayAndCoolsDownPerCooldownOnFailedRevive(byte option)
        {
            DoctorNextToBody();
            Lobby.SetOption(DoctorReviveTime, 5);
            Lobby.SetOption(CooldownOnFailedRevive, option);

            Click(reviveButton);
            // The Doctor walks to x 3, away from the body at 0.5, and the 6 s frame outlasts the 5
            // s revive.
            Place(0, 3f);
            Lobby.Frame(6f);

            Assert.True(Host.IsDead(2));
            Assert.Equal(option == 1, reviveButton.IsOnCooldown());
        }

        // The console each agent button clicks: admin, cameras, door log, vitals.
        private static readonly string[] s_Consoles = { "MapConsole", "task_cams", "SurvLogConsole", "panel_vitals" };

        /// <summary>
        /// The button order must match s_Consoles so that one index picks both the button and its
        /// console.
        /// </summary>
        private static CustomButton AgentButton(int index) => new CustomButton[]
            { m_AgentAdminButton, m_AgentCamerasButton, m_AgentDoorLogsButton, agentVitalsButton }[index];

        /// <summary>
        /// Index 0, the admin console, counts as open when the map is showing. The others count as
        /// open when a "&lt;console&gt;Panel(Clone)" object exists, which the prefabs set in
        /// AgentFarAway produce.
        /// </summary>
        private static bool Opened(int index) => index == 0 ? MapBehaviour.Instance != null && MapBehaviour.Instance.IsOpen : GameObject.Find(s_Consoles[index] + "Panel(Clone)") != null;

        // Agent 0 far from the consoles, which get panels to open; cooldowns over.
        private static void AgentFarAway()
        {
            Match(3, 1, (Agent, 0));
            // Each console's minigame prefab is named after the console plus "Panel", so an opened
            // console can be found by name.
            foreach (SystemConsole console in Object.FindObjectsOfType<SystemConsole>()) console.MinigamePrefab = Lobby.Add<Minigame>(console.name + "Panel");
            Place(0, 50f);
            // A 6 s frame runs out the Agent's button cooldowns.
            Lobby.Frame(6f);
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        [InlineData(2)]
        [InlineData(3)]
        public void AgentButtonUsesItsConsoleFromAnywhereAndCoolsDown(int index)
        {
            AgentFarAway();

            Click(AgentButton(index));

            Assert.True(Opened(index));
            // After the click, the console's usableDistance is 1 and the Agent is still at x 50,
            // so the console opened without moving him.
            Assert.Equal(1f, index == 0 ? AgentConsoles.adminConsole.usableDistance : GameObject.Find(s_Consoles[index]).GetComponent<SystemConsole>().usableDistance);
            Assert.Equal(new Vector3(50f, 0f, 0f), Host.Player(0).transform.position);
            Assert.True(AgentButton(index).IsOnCooldown());
        }

        [Theory]
        [InlineData(1)]
        [InlineData(0)]
        public void AgentShareCooldownCoolsDownEveryConsoleButton(byte option)
        {
            AgentFarAway();
            Lobby.SetOption(AgentShareCooldown, option);

            Click(AgentButton(0));
            Click(AgentButton(1));

            // With sharing on, the admin click puts cameras, door log and vitals on cooldown, so
            // the cameras click opens nothing. With sharing off the cameras open and the
            // expression is false.
            Assert.Equal(option == 1, new[] { 1, 2, 3 }.All(i => AgentButton(i).IsOnCooldown()) && !Opened(1));
        }

        /// <summary>
        /// Matches renderers whose names end in "print", which covers both Footprint and
        /// Bloodprint.
        /// </summary>
        private static SpriteRenderer[] Prints() => Object.FindObjectsOfType<SpriteRenderer>().Where(r => r.name.EndsWith("print")).ToArray();

        /// <summary>
        /// Single throws unless exactly one print lies at that x.
        /// </summary>
        private static SpriteRenderer PrintAt(float x) => Prints().Single(r => r.transform.position == new Vector3(x, 0f, 0f));

        [Fact]
        public void DetectiveSeesFootprintsThatFadeOverFootprintDuration()
        {
            Match(4, 1, (Detective, 0));
            Lobby.Frame();
            Place(2, 7f);

            Lobby.Frame(5f);
            // After 5 s the print at x 6 has faded to alpha 0.49 (to two places). After 5 s more,
            // none remain.
            Assert.Equal(0.49f, PrintAt(6f).color.a, 2);
            Assert.NotNull(PrintAt(7f));
            Lobby.Frame(5f);

            Assert.Empty(Prints());
        }

        [Theory]
        [InlineData(1, 1, -1)]
        [InlineData(0, 0, 1)]
        [InlineData(0, 1, 3)]
        public void FootprintIsGreyWhenAnonymousElseInDisguiseColourPerDisguisedFootprints(byte anonymous, byte disguised, int colour)
        {
            Match(4, 1, (Detective, 0));
            Lobby.SetOption(AnonymousFootprints, anonymous);
            Lobby.SetOption(DisguisedFootprints, disguised);
            // RPC 147 with bytes 1 and 3 arrives before the frame. The expected colour is the
            // anonymous grey for -1, else entry 1 with disguised prints off or entry 3 with them
            // on.
            Host.Receive(147, new byte[] { 1, 3 });

            Lobby.Frame();

            Color expected = colour < 0 ? Properties.CommsAnonymity._AnonymousGrey : GLNPIJPGGNJ.CALCLMEEPGL[colour], print = PrintAt(3f).color;
            // Alpha is left out because prints fade.
            Assert.Equal((expected.r, expected.g, expected.b), (print.r, print.g, print.b));
        }

        [Theory]
        [InlineData(1, "Bloodprint")]
        [InlineData(0, "Footprint")]
        public void KillersLeaveBloodyPrintsPerOption(byte option, string print)
        {
            Match(4, 1, (Detective, 0));
            Lobby.SetOption(KillersLeaveBloodyPrints, option);

            Host.Player(1).MurderPlayer(Host.Player(2));
            // The impostor walks to x 4 after the kill. His print there is a Bloodprint only when
            // the option is 1.
            Place(1, 4f);
            Lobby.Frame();

            Assert.Equal(print, PrintAt(4f).name);
        }

        [Theory]
        [InlineData(1, false, "尸体未被移动。")]
        [InlineData(1, true, "尸体曾被拖动。")]
        [InlineData(0, true, "")]
        public void DetectiveReportAddsTheDeathClueToTheLocalChatAndAnEmergencyMeetingNone(byte extra, bool dragged, string clue)
        {
            Match(4, 1, (Detective, 0));
            Lobby.SetOption(ExtraInformationOnReport, extra);
            Host.Player(1).MurderPlayer(Host.Player(2));
            // A received 140 with (1, 2) marks body 2 as dragged before the report.
            if (dragged) Host.Receive(140, new byte[] { 1, 2 });

            Lobby.Report(Host.Player(0), Host.Player(2));

            // The clue is appended to the report line only when ExtraInformationOnReport is 1, and
            // it says whether the body was dragged.
            Assert.Equal("Player0: 尸体报告：Player2 死于 0 秒前。" + clue, Lobby.Hud.Chat.Lines.Last());

            // An emergency meeting reports no body and adds no clue.
            int lines = Lobby.Hud.Chat.Lines.Count;
            Lobby.Report(Host.Player(0), null);
            Assert.Equal(lines, Lobby.Hud.Chat.Lines.Count);
        }

        [Theory]
        [InlineData(0, false, 1.5f, true, 0.5f)]
        [InlineData(0, false, 0f, false, 2f)]
        [InlineData(0, true, 1.5f, false, float.MaxValue)]
        [InlineData(2, false, 1.5f, false, float.MaxValue)]
        public void VentCanUseLetsALivingPlumberUseVentsInReach(int player, bool dead, float y, bool canUse, float distance)
        {
            Match(3, 1, (Plumber, 0));
            Place(player, 0f, y);
            if (dead) Host.Player(player).Die(KAPJFCMEBJE.Kill);

            // CanUse returns the distance to the vent and reports through can and could.
            float result = GameObject.Find("Vent 0").GetComponent<Vent>().CanUse(Host.Player(player).JCLEEAHKPKG, out bool can, out bool could);

            // could is true exactly when the distance is finite. A living Plumber at y 1.5 gets
            // 0.5 and can use the vent; at y 0 he is 2 away and cannot.
            Assert.Equal((canUse, distance < float.MaxValue), (can, could));
            Assert.Equal(distance, result, 3);
        }

        [Theory]
        [InlineData(1, true)]
        [InlineData(0, false)]
        public void ImpostorSeesInformantAtTasksLeftWhenImpostorsNotified(byte threshold, bool revealed)
        {
            // Here player 0 is the impostor, and the Informant is player 2.
            Match(3, 0, (Informant, 2));
            Lobby.SetOption(TasksLeftWhenImpostorsNotified, threshold);
            Lobby.SetOption(ShowInformantArrows, 1);

            // After one finished task, a threshold of 1 reveals the Informant and a threshold of 0
            // does not.
            Host.Player(2).CompleteTask(0);

            Assert.Equal(revealed, Host.Player(2).nameText.Color == RoleColour(Informant));
            Assert.Equal(revealed, Host.Player(0).myTasks.OfType<ImportantTextTask>().Any(t => t.Text.Contains("线人暴露了!")));
            Assert.Equal(revealed, Host.Player(2).GetComponentInChildren<ArrowBehaviour>() != null);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void InformantDoneSeesImpostorsOthersPerOptionArrowsAndMeetingHighlights(bool on)
        {
            Match(5, 1, (Informant, 0), (Jester, 2), (Arsonist, 3), (Sheriff, 4));
            foreach (CustomOptionId option in new[] { SeeJesterAfterTasks, SeeArsonistAfterTasks, SeeCrewmatesAfterTasks, ShowInformantArrows, HighlightNamesInMeetings })
                Lobby.SetOption(option, (byte)(on ? 1 : 0));

            Host.Player(0).CompleteTask(0);
            Host.Player(0).CompleteTask(1);
            MeetingHud meeting = Lobby.Report(Host.Player(0), null);
            // One Update call applies the meeting name highlights before the checks.
            meeting.Update();

            // The impostor's name is red whatever the options are.
            Assert.Equal(Color.red, Host.Player(1).nameText.Color);
            foreach ((int player, RoleId role) in new[] { (2, Jester), (3, Arsonist), (4, Sheriff) })
                Assert.Equal(on, Host.Player(player).nameText.Color == RoleColour(role));
            Assert.Equal(on, Host.Player(1).GetComponentInChildren<ArrowBehaviour>() != null);
            // The meeting entry at index 1 ends with the impostor tag only when
            // HighlightNamesInMeetings is 1.
            Assert.Equal(on, meeting.DHCOPOOJCLN[1].NameText.Text.EndsWith("(Impostor)[FFFFFFFF]"));
        }
    }
}
