/*
 * Drives the plug-in's impostor abilities through a three-player lobby and checks what changes
 * locally and which numbered calls go out. The abilities covered are dragging and disposing
 * bodies, venting with a body, sampling and disguise, decoys and swaps, kill targeting and
 * friendly fire. Each test begins with StartMatch, which clears objects left by an earlier match
 * and runs every cooldown out, so buttons can be clicked at once. MarkSent then stores how many
 * calls have gone out, and SentCalls and SentBytes read only what follows that mark, so a test
 * calls MarkSent right before the actions whose messages it checks.
 */
using System.Collections.Generic;
using System.Linq;
using TownOfImpostors.Classes;
using TownOfImpostors.Example;
using TownOfImpostors.Exporters;
using TownOfImpostors.Models;
using TownOfImpostors.Properties;
using TownOfImpostors.Shared;
using TownOfImpostors.Writers;
using UnityEngine;
using Xunit;
using static TownOfImpostors.Shared.CustomButtonManager;
using static TownOfImpostors.Tests.Host;

namespace TownOfImpostors.Tests
{
    public class ImpostorTests
    {
        /// <summary>
        /// Names of root objects a match spawns; StartMatch destroys any that are left so that
        /// GameObject.Find in a later test cannot return one from an earlier test.
        /// </summary>
        private static readonly string[] s_Spawned = { "DeadBody", "Decoy", "Smoke", "BloodSplat" };
        /// <summary>
        /// Positions of vent 0 and vent 1, where a body or a blood splat is expected to end up
        /// after venting or disposal.
        /// </summary>
        private static readonly Vector3 s_Vent0 = new Vector3(0f, 2f, 0f), s_Vent1 = new Vector3(10f, 2f, 0f);
        /// <summary>
        /// Count of sent calls at the last MarkSent; it is static, so every test in the class
        /// shares it.
        /// </summary>
        private static int s_Sent;

        /// <summary>
        /// Deals the given impostor indices and, only when rolePlayer is 0 or more, puts that one
        /// player in role; the default of -1 deals no plug-in role.
        /// </summary>
        private static void StartMatch(int[] impostors, RoleId role = RoleId.Sheriff, int rolePlayer = -1)
        {
            Host.CreateLobby(3);
            // Leaving a match unloads its scene: what the last match spawned is gone.
            foreach (Transform root in Object.FindObjectsOfType<Transform>().Where(t => t.parent == null && s_Spawned.Contains(t.gameObject.name)))
                Object.Destroy(root.gameObject);
            var roles = new Dictionary<RoleId, int[]>();
            if (rolePlayer >= 0) roles[role] = new[] { rolePlayer };
            Host.StartMatch(impostors, roles);
            Lobby.Frame();
            // Every cooldown started by the buttons' first showing runs out.
            Lobby.Frame(200f);
            Lobby.Frame();
        }

        private static void MarkSent() => s_Sent = AmongUsClient.Instance.SentRpcs.Count;

        private static IEnumerable<byte> SentCalls() => Host.SentSince(s_Sent).Select(m => m.CallId);

        /// <summary>
        /// Single throws unless exactly one message with this call id went out after the mark, so
        /// each use also checks that the call was sent once.
        /// </summary>
        private static byte[] SentBytes(byte callId) => Host.SentSince(s_Sent).Single(m => m.CallId == callId).Bytes;

        /// <summary>
        /// First throws when no vent carries the id.
        /// </summary>
        private static Vent Vent(int id) => Object.FindObjectsOfType<Vent>().First(v => v.Id == id);

        /// <summary>
        /// Player 0 kills player 1, stands at x 3.5, which the tests treat as within reach of the
        /// body (BodyOutOfReachIsNotDragged uses 2.2 as out of reach), and clicks drag. The frame
        /// between moving and clicking lets the button see the body first.
        /// </summary>
        private static DeadBody KillAndDrag()
        {
            Host.Player(0).MurderPlayer(Host.Player(1));
            Place(0, 3.5f, 0f);
            Lobby.Frame();
            Click(impostorDragButton);
            return Object.FindObjectOfType<DeadBody>();
        }

        /// <summary>
        /// The carried body sits at the impostor's spot (6, 1, 0) and stays there once dropped,
        /// although the impostor moves on to x 9. Only two calls go out: 140 for the drag, carrying
        /// bytes 0 and 1, then 141 for the drop.
        /// </summary>
        [Fact]
        public void DraggedBodyFollowsTheImpostorUntilDropped()
        {
            StartMatch(new[] { 0 });
            MarkSent();
            DeadBody body = KillAndDrag();
            Place(0, 6f, 1f);
            Lobby.Frame();
            Vector3 carried = body.transform.position;
            Click(impostorDropButton);
            Place(0, 9f, 1f);
            Lobby.Frame();

            Assert.Equal(new Vector3(6f, 1f, 0f), carried);
            Assert.Equal(carried, body.transform.position);
            Assert.Equal(new byte[] { 140, 141 }, SentCalls());
            Assert.Equal(new byte[] { 0, 1 }, SentBytes(140));
        }

        /// <summary>
        /// MarkSent comes after the kill, so only the drag click is checked: from x 2.2 it sends
        /// nothing and leaves draggedBodies empty.
        /// </summary>
        [Fact]
        public void BodyOutOfReachIsNotDragged()
        {
            StartMatch(new[] { 0 });
            Host.Player(0).MurderPlayer(Host.Player(1));
            Place(0, 2.2f, 0f);
            Lobby.Frame();
            MarkSent();
            Click(impostorDragButton);

            Assert.Empty(SentCalls());
            Assert.Empty(DragBodyState.draggedBodies);
        }

        /// <summary>
        /// Standing at (0.3, 1.5) puts the dragger by vent 0, whose position the splat takes.
        /// Disposal sends 150 with byte 0; a later report sends 151 and removes the splat.
        /// </summary>
        [Fact]
        public void DisposedBodyLeavesABloodSplatAtTheVentUntilTheNextReport()
        {
            StartMatch(new[] { 0 });
            DeadBody body = KillAndDrag();
            Place(0, 0.3f, 1.5f);
            Lobby.Frame();
            MarkSent();
            Click(disposeBodyButton);
            GameObject splat = GameObject.Find("BloodSplat");

            // Unity's == reports a destroyed object as null while the C# reference remains, so
            // Assert.Null would not see the destruction.
            Assert.True(body == null);
            Assert.Equal(s_Vent0, splat.transform.position);
            Assert.Same(CustomSprites._Sprites[SpriteName.BloodSplat], splat.GetComponent<SpriteRenderer>().sprite);
            Assert.Equal(new byte[] { 0 }, SentBytes(150));
            Lobby.Report(Host.Player(2), null);
            Assert.True(splat == null);
            Assert.Contains((byte)151, SentCalls());
        }

        /// <summary>
        /// With canVentWithBody 1 the body is hidden in the vent (shownInVent false) and comes out
        /// at vent 1, (10, 2, 0). With 0 it stays shown and is left at vent 0, (0, 2, 0). Either
        /// way it is active at the end.
        /// </summary>
        [Theory]
        [InlineData(1)]
        [InlineData(0)]
        public void VentingWithABodyHidesItAndBringsItOutOrDropsIt(byte canVentWithBody)
        {
            StartMatch(new[] { 0 });
            Lobby.SetOption(CustomOptionId.CanVentWithBody, canVentWithBody);
            DeadBody body = KillAndDrag();
            Place(0, 0f, 2f);
            Lobby.Frame();
            // AFIBGDGMNEA is called on vent 0 and NFFLCEOEGNF on vent 1, with the impostor moved
            // next to vent 1 in between.
            Vent(0).AFIBGDGMNEA(Host.Player(0));
            bool shownInVent = body.gameObject.activeSelf;
            Place(0, 10f, 2f);
            Vent(1).NFFLCEOEGNF(Host.Player(0));
            Lobby.Frame();

            Assert.Equal(canVentWithBody == 0, shownInVent);
            Assert.True(body.gameObject.activeSelf);
            Assert.Equal(canVentWithBody == 1 ? s_Vent1 : s_Vent0, body.transform.position);
        }

        /// <summary>
        /// After a decoy is placed and AFIBGDGMNEA is called on vent 0, only the destroy-decoy
        /// click of the five sends anything, its call 155. Drag, drop, swap and a second placement
        /// send nothing.
        /// </summary>
        [Fact]
        public void InsideAVentNoDragDropDecoyOrSwapIsDone()
        {
            StartMatch(new[] { 0 });
            KillAndDrag();
            Click(_PlaceDecoyButton);
            Vent(0).AFIBGDGMNEA(Host.Player(0));
            MarkSent();
            Click(impostorDragButton);
            Click(impostorDropButton);
            Click(swapDecoyButton);
            Click(_DestroyDecoyButton);
            Click(_PlaceDecoyButton);

            Assert.Equal(new byte[] { 155 }, SentCalls());
        }

        // Player 1 wears hat 2, skin 5 and a pet of its own.
        private static void SampleAndDisguise()
        {
            // The added pet gives AllPets an entry named Pet1, the name AssertLooksOf checks for
            // look 1. Player 0 then stands at x 2.5, in sampling reach of player 1, and MarkSent
            // comes before the sample and disguise clicks so their calls are the ones read.
            DestroyableSingleton<HatManager>.PNHJJOPNHNC.AllPets.Add(Lobby.Add<PetBehaviour>("Pet1"));
            GameData.OFKOJOKOOAK data = Host.Player(1).JCLEEAHKPKG;
            (data.MFIOGLKPMGD, data.LFDAHOFPIAM, data.GKFOHNJHFOE) = (2, 5, 1);
            Host.Player(1).Start();
            Place(0, 2.5f, 0f);
            Lobby.Frame();
            MarkSent();
            Click(_SampleButton);
            Click(disguiseButton);
        }

        /// <summary>
        /// For look 1 it expects colour 1, "Player1", AllHats[2], skin 5 and a pet named Pet1,
        /// which are the values SampleAndDisguise gives player 1. For look 0 it expects colour 0,
        /// "Player0", AllHats[0], skin 0 and EmptyPet.
        /// </summary>
        private static void AssertLooksOf(int look, PlayerControl player)
        {
            Assert.Equal((Color)GLNPIJPGGNJ.CALCLMEEPGL[look], player.LNMJKMLHMIM.material.GetColor("_BodyColor"));
            Assert.Equal("Player" + look, player.nameText.Text);
            Assert.Same(DestroyableSingleton<HatManager>.PNHJJOPNHNC.AllHats[look * 2], player.HatRenderer.Hat);
            Assert.Equal((uint)look * 5, player.MyPhysics.Skin.SkinId);
            Assert.StartsWith(look == 1 ? "Pet1" : "EmptyPet", player.CurrentPet.name);
        }

        /// <summary>
        /// The sample button's preview also takes colour 1, and call 147 carries bytes 0 and 1.
        /// </summary>
        [Fact]
        public void DisguiseGivesTheImpostorTheSampledPlayersLooks()
        {
            StartMatch(new[] { 0 });
            SampleAndDisguise();

            AssertLooksOf(1, Host.Player(0));
            Assert.Equal((Color)GLNPIJPGGNJ.CALCLMEEPGL[1], _SampleButton.m_BigPlayerPreview.material.GetColor("_BodyColor"));
            Assert.Equal(new byte[] { 0, 1 }, SentBytes(147));
        }

        /// <summary>
        /// The five ways of ending a disguise that the theory below runs.
        /// </summary>
        public enum DisguiseEnd { Unveil, Duration, Meeting, MatchEnd, ClearReceived }

        [Theory]
        [InlineData(DisguiseEnd.Unveil)]
        [InlineData(DisguiseEnd.Duration)]
        [InlineData(DisguiseEnd.Meeting)]
        [InlineData(DisguiseEnd.MatchEnd)]
        [InlineData(DisguiseEnd.ClearReceived)]
        public void DisguiseEndRestoresTheImpostorsOwnLooks(DisguiseEnd end)
        {
            StartMatch(new[] { 0 });
            SampleAndDisguise();
            Lobby.Frame();
            MarkSent();
            if (end == DisguiseEnd.Unveil) Click(m_UnveilButton);
            if (end == DisguiseEnd.Duration) Lobby.Frame(11f);
            if (end == DisguiseEnd.Duration) Lobby.Frame();
            // The game runs the meeting's intro once the meeting hud is up.
            if (end == DisguiseEnd.Meeting) Lobby.Report(Host.Player(2), null).CoIntro(null, null);
            if (end == DisguiseEnd.MatchEnd) Lobby.End();
            if (end == DisguiseEnd.ClearReceived) Host.Receive(149, new byte[0]);

            AssertLooksOf(0, Host.Player(0));
            // By enum order this holds for Unveil and Duration only. Those two must send 148 with
            // bytes 0 and 0, while the other three endings are checked for looks alone.
            if (end <= DisguiseEnd.Duration) Assert.Equal(new byte[] { 0, 0 }, SentBytes(148));
        }

        /// <summary>
        /// The overlay shows the sampled looks (colour 1, hat 2, skin 5, pet 1), while the
        /// impostor's own JFHFMIKFHGG stays 0.
        /// </summary>
        [Fact]
        public void KillOverlayShowsTheDisguisedKiller()
        {
            StartMatch(new[] { 0 });
            SampleAndDisguise();
            OverlayKillAnimation overlay = Lobby.Add<OverlayKillAnimation>("KillOverlay");
            overlay.Begin(Host.Player(0).JCLEEAHKPKG, Host.Player(2).JCLEEAHKPKG);

            Assert.Equal((1, 2u, 5u, 1u), (overlay.killerColorId, overlay.killerHatId, overlay.killerSkinId, overlay.killerPetId));
            Assert.Equal(0, Host.Player(0).JCLEEAHKPKG.JFHFMIKFHGG);
        }

        /// <summary>
        /// Player 2 is moved to x 9 first, so only player 1, its body or the decoy can be nearest.
        /// At x 2.6 player 1 is sampled; with player 1 dead, x 3.4 samples the body; at x 5.6 the
        /// decoy made for player 2 gives 2; at x 1.5 nothing is in reach, giving -1 and no call
        /// 147.
        /// </summary>
        [Theory]
        [InlineData("player", 2.6f, 1)]
        [InlineData("body", 3.4f, 1)]
        [InlineData("decoy", 5.6f, 2)]
        [InlineData("nothing", 1.5f, -1)]
        public void DnaSampleTakesTheNearestPlayerBodyOrDecoyInReach(string nearest, float x, int sampled)
        {
            StartMatch(new[] { 0 });
            if (nearest == "body") Host.Player(0).MurderPlayer(Host.Player(1));
            // Received before player 2 is moved, so the decoy stays where player 2 stood.
            if (nearest == "decoy") Host.Receive(154, new byte[] { 2 });
            Place(2, 9f, 0f);
            Place(0, x, 0f);
            Lobby.Frame();
            MarkSent();
            Click(_SampleButton);
            Click(disguiseButton);

            Assert.Equal(sampled, DisguiseState._SampledPlayer?.PlayerId ?? -1);
            // Call 147 goes out exactly when something was sampled.
            Assert.Equal(sampled >= 0, SentCalls().Contains((byte)147));
        }

        /// <summary>
        /// With false, player 0 is the impostor and player 2 the Trickster, and the decoy is
        /// removed by hand. With true, player 0 is the Trickster and player 1 the impostor, and the
        /// decoy goes once 31 seconds have passed. Both cases leave Smoke and send 154 then 155.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void DecoyAppearsAndGoesInSmokeByHandOrWhenItsDurationEnds(bool trickster)
        {
            StartMatch(new[] { trickster ? 1 : 0 }, RoleId.Trickster, trickster ? 0 : 2);
            MarkSent();
            Click(trickster ? tricksterPlaceDecoyButton : _PlaceDecoyButton);
            PlayerControl decoy = GameObject.Find("Decoy").GetComponent<PlayerControl>();
            Assert.Equal(200, decoy.PlayerId);
            Assert.Equal(Host.Player(0).transform.position, decoy.transform.position);
            Assert.Contains(decoy.GetComponentsInChildren<TextRenderer>(), t => t.Text == "Player0");
            Lobby.Frame();
            if (trickster) Lobby.Frame(31f);
            if (trickster) Lobby.Frame();
            else Click(_DestroyDecoyButton);

            Assert.True(decoy == null);
            Assert.NotNull(GameObject.Find("Smoke"));
            Assert.Equal(new byte[] { 154, 155 }, SentCalls());
        }

        /// <summary>
        /// The decoy is placed where player 0 stands, at the origin. After player 0 moves to (4,
        /// 4), the swap puts player 0 back at the origin and the decoy at (4, 4, 0), sending 157
        /// with byte 0.
        /// </summary>
        [Fact]
        public void SwapExchangesThePlacesOfImpostorAndDecoy()
        {
            StartMatch(new[] { 0 });
            Click(_PlaceDecoyButton);
            Place(0, 4f, 4f);
            Lobby.Frame();
            MarkSent();
            Click(swapDecoyButton);

            Assert.Equal(Vector3.zero, Host.Player(0).transform.position);
            Assert.Equal(new Vector3(4f, 4f, 0f), GameObject.Find("Decoy").transform.position);
            Assert.Equal(new byte[] { 0 }, SentBytes(157));
        }

        /// <summary>
        /// Player 1's decoy is made before player 1 walks off to (3, 8), leaving the decoy as the
        /// kill button's target from (2, 0). The kill removes it without leaving a DeadBody, puts
        /// player 0 at (3, 0, 0) and sends 156 with bytes 0 and 1.
        /// </summary>
        [Fact]
        public void ImpostorKillsAnotherPlayersDecoyLeavingNoBody()
        {
            StartMatch(new[] { 0 }, RoleId.Trickster, 1);
            Host.Receive(154, new byte[] { 1 });
            GameObject decoy = GameObject.Find("Decoy");
            Place(1, 3f, 8f);
            Place(0, 2f, 0f);
            Lobby.Frame();
            MarkSent();
            Click(Lobby.Hud.KillButton);
            Lobby.Frame();

            Assert.True(decoy == null);
            Assert.Null(Object.FindObjectOfType<DeadBody>());
            Assert.Equal(new Vector3(3f, 0f, 0f), Host.Player(0).transform.position);
            Assert.Equal(new byte[] { 0, 1 }, SentBytes(156));
        }

        /// <summary>
        /// The decoy is made at player 1's x before player 1 moves off. With the decoy at 1.0 and
        /// player 2 at 1.5 the target is 201; with player 2 at 1.0 and the decoy at 1.5 it is 2;
        /// with the decoy at 2.0 and no crewmate near there is no target, read as -1.
        /// </summary>
        [Theory]
        [InlineData(1.0f, 1.5f, 201)]
        [InlineData(1.5f, 1.0f, 2)]
        [InlineData(2.0f, 0f, -1)]
        public void KillButtonTargetsADecoyOnlyWhenNearerAndInReach(float decoyX, float crewX, int target)
        {
            StartMatch(new[] { 0 }, RoleId.Trickster, 1);
            Place(1, decoyX, 0f);
            Host.Receive(154, new byte[] { 1 });
            Place(1, 0f, 8f);
            // A crewX of 0 means no crewmate is near: player 2 goes to x 20 and ChooseKillTarget
            // is skipped.
            Place(2, crewX == 0f ? 20f : crewX, 0f);
            if (crewX > 0f) Lobby.ChooseKillTarget();
            Lobby.Frame();

            Assert.Equal(target, Lobby.Hud.KillButton.CurrentTarget?.PlayerId ?? -1);
        }

        /// <summary>
        /// Players 0 and 1 are both impostors. Only the first row kills: the option is on, player 1
        /// is in reach at 1.0, and player 2 is farther away at 5. With the option off, with player
        /// 2 nearer (1.0 against 1.5), or with player 1 out of reach at 2.0, player 1 stays alive
        /// and nothing is sent.
        /// </summary>
        [Theory]
        [InlineData(1, 1.0f, 5f, true)]
        [InlineData(0, 1.0f, 5f, false)]
        [InlineData(1, 1.5f, 1.0f, false)]
        [InlineData(1, 2.0f, 5f, false)]
        public void FriendlyFireKillsTheNearestPlayerOnlyWhenItIsAnImpostorInReach(byte friendlyFire, float impostorX, float crewX, bool killed)
        {
            StartMatch(new[] { 0, 1 });
            Lobby.SetOption(CustomOptionId.ImpostorsCanKillEachOther, friendlyFire);
            Place(1, impostorX, 0f);
            Place(2, crewX, 0f);
            Lobby.Frame();
            MarkSent();
            Click(Lobby.Hud.KillButton);

            Assert.Equal(killed, Host.IsDead(1));
            // A kill sends 153, with bytes 0 and 1, and then 148.
            Assert.Equal(killed ? new byte[] { 153, 148 } : new byte[0], SentCalls());
            if (killed) Assert.Equal(new byte[] { 0, 1 }, SentBytes(153));
        }
    }
}
