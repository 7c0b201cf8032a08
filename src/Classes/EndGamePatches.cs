/*
 * Rewrites the end-of-game result for the plug-in's solo and paired winners around
 * EndGameManager.BIGANIAENKO. The prefix edits TempData before the game's method runs. A winning
 * jester, then a winning arsonist, each replaces the winners with just that player and returns, so
 * the later checks are skipped; one who did not win is taken off the list by name. When neither
 * returned, a lovers' win replaces the list with both lovers. The postfix then recolours the win
 * text and the background bar in the same order of precedence.
 */
using System;
using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;
using TownOfImpostors.Properties;

using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace TownOfImpostors.Classes
{
    public static class EndGamePatches
    {
        [HarmonyPatch(typeof(EndGameManager), nameof(EndGameManager.BIGANIAENKO))]
        public static class EndGameManagerSetEverythingUpPatch
        {
            public static void Prefix()
            {
                // Nothing happens for the jester unless its option is on and a jester was recorded
                // in m_JesterInfo.
                if (OptionTables.GetBoolFromReference(TownOfImpostors.Writers.CustomOptionId.JesterToggle) == true && JesterRole.m_JesterInfo != null)
                {
                    if (JesterRole.jesterWon)
                    {
                        // A fresh list makes m_JesterInfo the only winner.
                        TempData.winners = new Il2CppSystem.Collections.Generic.List<WinningPlayerData>();
                        // WinningTeam, EndGameReason and the one-entry winner list are all set
                        // before returning, so the arsonist and lovers checks never run after a
                        // jester win.
                        TempData.WinningTeam = (WinningTeamType)2;
                        TempData.EndGameReason = GameOverReason.HumansByVote;
                        TempData.winners.Add(new WinningPlayerData(JesterRole.m_JesterInfo));
                        return;
                    }
                    else
                    {
                        // A jester who did not win is removed from the normal winners by comparing
                        // each PlayerName with the jester's name. Only the first match is removed,
                        // and the break stops the loop as soon as the list has shifted.
                        for (int i = 0; i < TempData.winners.Count; i++)
                        {
                            if (TempData.winners[i].PlayerName == Composer.PlayerControlExtensions.GetPlayerName(JesterRole.m_JesterInfo))
                            {
                                TempData.winners.Remove(TempData.winners[i]);
                                break;
                            }
                        }
                    }
                }
                
                if (OptionTables.GetBoolFromReference(TownOfImpostors.Writers.CustomOptionId.ArsonistToggle))
                {
                    if (Models.ArsonistRole.m_ArsonistInfo != null)
                    {
                        // This is reached only when no jester won, because a jester win returns
                        // above.
                        if (Models.ArsonistRole.m_ArsonistWon)
                        {
                            TempData.winners = new Il2CppSystem.Collections.Generic.List<WinningPlayerData>();
                            TempData.WinningTeam = (WinningTeamType)3;
                            TempData.EndGameReason = GameOverReason.HumansByTask;
                            TempData.winners.Add(new WinningPlayerData(Models.ArsonistRole.m_ArsonistInfo));
                            return;
                        }
                        else
                        {
                            // Same removal by name for m_ArsonistInfo when m_ArsonistWon is false.
                            for (int i = 0; i < TempData.winners.Count; i++)
                            {
                                if (TempData.winners[i].PlayerName == Composer.PlayerControlExtensions.GetPlayerName(Models.ArsonistRole.m_ArsonistInfo))
                                {
                                    TempData.winners.Remove(TempData.winners[i]);
                                    break;
                                }
                            }
                        }
                    }
                }

                // Reached only when neither a jester nor an arsonist win returned. The normal
                // winners are dropped and exactly two entries, the first and the second lover,
                // take their place.
                if (OptionTables.GetBoolFromReference(TownOfImpostors.Writers.CustomOptionId.LoversModifier) && LoverPair.m_LoversWin)
                {
                    TempData.winners = new Il2CppSystem.Collections.Generic.List<WinningPlayerData>();
                    TempData.WinningTeam = (WinningTeamType)0;
                    TempData.EndGameReason = GameOverReason.HumansByVote;
                    TempData.winners.Add(new WinningPlayerData(LoverPair._FirstLoverInfo));
                    TempData.winners.Add(new WinningPlayerData(LoverPair._SecondLoverInfo));
                }
            }

            /// <summary>
            /// Runs after the game has filled the end screen, so these settings replace its win
            /// text, text colour and background bar colour. The precedence is the same as in the
            /// prefix: jester, then arsonist, then lovers. With none of them, the game's screen
            /// stays as it was.
            /// </summary>
            public static void Postfix(EndGameManager __instance)
            {
                if (OptionTables.GetBoolFromReference(TownOfImpostors.Writers.CustomOptionId.JesterToggle) && JesterRole.jesterWon)
                {
                    __instance.WinText.Text = "小丑胜利";
                    // The text and the bar both take the colour registered for the jester role, so
                    // the two always match.
                    __instance.WinText.Color = RoleRegistry.roles[Exporters.RoleId.Jester].m_Info.color;
                    __instance.BackgroundBar.material.color = RoleRegistry.roles[Exporters.RoleId.Jester].m_Info.color;
                }
                else if (OptionTables.GetBoolFromReference(TownOfImpostors.Writers.CustomOptionId.ArsonistToggle) && Models.ArsonistRole.m_ArsonistWon)
                {
                    __instance.WinText.Text = "纵火犯胜利";
                    __instance.WinText.Color = RoleRegistry.roles[Exporters.RoleId.Arsonist].m_Info.color;
                    __instance.BackgroundBar.material.color = RoleRegistry.roles[Exporters.RoleId.Arsonist].m_Info.color;
                }
                else if (OptionTables.GetBoolFromReference(TownOfImpostors.Writers.CustomOptionId.LoversModifier) && LoverPair.m_LoversWin)
                {
                    __instance.WinText.Text = "恋人胜利";
                    // The Lovers colour comes from m_Modifiers, keyed by ModifierId, not
                    // from roles.
                    __instance.WinText.Color = RoleRegistry.m_Modifiers[Consumers.ModifierId.Lover]._Color;
                    __instance.BackgroundBar.material.color = RoleRegistry.m_Modifiers[Consumers.ModifierId.Lover]._Color;
                }
            }
        }
    }
}
