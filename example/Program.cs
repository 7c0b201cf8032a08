// The start: loads the plug-in into a lobby on the stand-ins and plays a short match, printing
// what the plug-in did at each step.
using System.Linq;
using TownOfImpostors.Classes;
using TownOfImpostors.Consumers;
using TownOfImpostors.Shared;
using UnityEngine;

namespace TownOfImpostors.Example
{
    public static class Program
    {
        public static void Main()
        {
            // Six players, 0 to 5, stand 3 units apart on the x axis; the last log line is what
            // the plug-in logged while it loaded.
            Lobby.Create(6);
            Print(Lobby.Plugin.Log.Lines.Last());
            Print("Lobby settings page:\n" + Lobby.Hud.GameSettings.Text);

            // Player 0, the local player, is dealt as the only impostor; every other player prints
            // the role the plug-in gave them.
            Lobby.StartMatch(0);
            foreach (PlayerControl player in Lobby.Players)
                Print($"{player.nameText.Text}: {(player.JCLEEAHKPKG.CIDDOFDJHJH ? "Impostor" : player.PlayerId.GetRole().ToString())}");

            // Five HUD frames of 0.1 s let the custom buttons update before the visible ones are
            // listed.
            for (int i = 0; i < 5; i++) Lobby.Frame();
            Print("Buttons shown: " + string.Join(", ", CustomButtonManager.m_AllButtons
                .Where(b => b.m_KillButton.gameObject.activeSelf).Select(b => $"{b.GetType().Name} [{b.hotkeyLabel.Text}]")));

            // Player 0 is at x 0, so the nearest living crewmate is Player 1 at x 3, who is killed
            // next.
            Lobby.ChooseKillTarget();
            PlayerControl victim = Lobby.Hud.KillButton.CurrentTarget;
            Lobby.Hud.KillButton.PerformKill();
            Print($"{victim.nameText.Text} was killed: dead = {victim.JCLEEAHKPKG.FGNJJFABIHJ}, bodies = {Object.FindObjectsOfType<DeadBody>().Length}");

            // Player 1 is now dead and Player 0 is the impostor, so Player 2 reports.
            PlayerControl reporter = Lobby.Players.First(p => !p.JCLEEAHKPKG.FGNJJFABIHJ && !p.JCLEEAHKPKG.CIDDOFDJHJH);
            MeetingHud meeting = Lobby.Report(reporter, victim);
            Lobby.Frame();
            Print($"{reporter.nameText.Text} reported; meeting names: " + string.Join(", ", meeting.DHCOPOOJCLN.Select(a => a.NameText.Text)));

            // The jester is voted out when there is one, else the impostor.
            PlayerControl exiled = Lobby.Players.FirstOrDefault(p => !p.JCLEEAHKPKG.FGNJJFABIHJ && p.PlayerId.IsJester()) ?? PlayerControl.LocalPlayer;
            Lobby.Exile(meeting, exiled);
            Print($"{exiled.nameText.Text} was exiled; alive: " + string.Join(", ", Lobby.Players.Where(p => !p.JCLEEAHKPKG.FGNJJFABIHJ).Select(p => p.nameText.Text)));

            // The end screen is built after the ship's end checks, and the winners are read from
            // TempData as the end-game patches left it.
            EndGameManager end = Lobby.End();
            Print($"End screen: {end.WinText.Text}; winners: " + string.Join(", ", TempData.winners.Select(w => w.PlayerName)));
        }

        private static void Print(string line) => System.Console.WriteLine(line);
    }
}
