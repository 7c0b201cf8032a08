using System;
using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;
using TownOfImpostors.Properties;

using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace TownOfImpostors.Classes
{
    /// <summary>
    /// Holds the Harmony patch that adjusts the winners and the banner around
    /// EndGameManager.BIGANIAENKO.
    /// </summary>
    public static class Record
    {
        [HarmonyPatch(typeof(EndGameManager), nameof(EndGameManager.BIGANIAENKO))]
        public static class IndexerOrder
        {
            /// <summary>
            /// Rewrites TempData.winners before the patched method runs. Order matters: a Jester or
            /// Arsonist win returns early, so the Lovers block never runs then; otherwise a Lovers
            /// win replaces whatever list the earlier blocks left.
            /// </summary>
            public static void Prefix()
            {
                if (WorkerClass.GetBoolFromReference(TownOfImpostors.Writers.BaseInitializer.JesterToggle) == true && GlobalParserProperty.m_Facade != null)
                {
                    if (GlobalParserProperty.account)
                    {
                        // A fresh list makes m_Facade the only winner.
                        TempData.winners = new Il2CppSystem.Collections.Generic.List<WinningPlayerData>();
                        // The team value is cast from a raw number and kept as it stands.
                        TempData.WinningTeam = (WinningTeamType)2;
                        TempData.EndGameReason = GameOverReason.HumansByVote;
                        TempData.winners.Add(new WinningPlayerData(GlobalParserProperty.m_Facade));
                        return;
                    }
                    else
                    {
                        // When the Jester has not won, it is taken off the existing winners by
                        // name. Only the first match is removed, and the break stops the loop
                        // right after Remove shifts the indexes.
                        for (int i = 0; i < TempData.winners.Count; i++)
                        {
                            if (TempData.winners[i].PlayerName == Composer.ListenerErrorComp.GetPlayerName(GlobalParserProperty.m_Facade))
                            {
                                TempData.winners.Remove(TempData.winners[i]);
                                break;
                            }
                        }
                    }
                }
                
                // Reached only when the Jester block did not return.
                if (WorkerClass.GetBoolFromReference(TownOfImpostors.Writers.BaseInitializer.ArsonistToggle))
                {
                    if (Models.PropertyTokenModel.m_Authentication != null)
                    {
                        if (Models.PropertyTokenModel.m_Reg)
                        {
                            TempData.winners = new Il2CppSystem.Collections.Generic.List<WinningPlayerData>();
                            TempData.WinningTeam = (WinningTeamType)3;
                            TempData.EndGameReason = GameOverReason.HumansByTask;
                            TempData.winners.Add(new WinningPlayerData(Models.PropertyTokenModel.m_Authentication));
                            return;
                        }
                        else
                        {
                            // Same removal by name for m_Authentication when m_Reg is false.
                            for (int i = 0; i < TempData.winners.Count; i++)
                            {
                                if (TempData.winners[i].PlayerName == Composer.ListenerErrorComp.GetPlayerName(Models.PropertyTokenModel.m_Authentication))
                                {
                                    TempData.winners.Remove(TempData.winners[i]);
                                    break;
                                }
                            }
                        }
                    }
                }

                // Last block, so its two winners replace any list the earlier removals left.
                if (WorkerClass.GetBoolFromReference(TownOfImpostors.Writers.BaseInitializer.LoversModifier) && QueueParserProperty.m_Visitor)
                {
                    TempData.winners = new Il2CppSystem.Collections.Generic.List<WinningPlayerData>();
                    TempData.WinningTeam = (WinningTeamType)0;
                    TempData.EndGameReason = GameOverReason.HumansByVote;
                    TempData.winners.Add(new WinningPlayerData(QueueParserProperty._Server));
                    TempData.winners.Add(new WinningPlayerData(QueueParserProperty._Broadcaster));
                }
            }

            /// <summary>
            /// Banner checks run in the same order as Prefix, so the first condition that holds
            /// sets the text and colour.
            /// </summary>
            public static void Postfix(EndGameManager __instance)
            {
                if (WorkerClass.GetBoolFromReference(TownOfImpostors.Writers.BaseInitializer.JesterToggle) && GlobalParserProperty.account)
                {
                    __instance.WinText.Text = "小丑胜利";
                    // The text and the background bar share one colour, read from the role's
                    // entry.
                    __instance.WinText.Color = AttrClass.candidate[Exporters.IgnoreDelimiterBehavior.Jester].m_TaskOrder.attrInitializer;
                    ((Renderer)__instance.BackgroundBar).material.color = AttrClass.candidate[Exporters.IgnoreDelimiterBehavior.Jester].m_TaskOrder.attrInitializer;
                }
                else if (WorkerClass.GetBoolFromReference(TownOfImpostors.Writers.BaseInitializer.ArsonistToggle) && Models.PropertyTokenModel.m_Reg)
                {
                    __instance.WinText.Text = "纵火犯胜利";
                    __instance.WinText.Color = AttrClass.candidate[Exporters.IgnoreDelimiterBehavior.Arsonist].m_TaskOrder.attrInitializer;
                    ((Renderer)__instance.BackgroundBar).material.color = AttrClass.candidate[Exporters.IgnoreDelimiterBehavior.Arsonist].m_TaskOrder.attrInitializer;
                }
                else if (WorkerClass.GetBoolFromReference(TownOfImpostors.Writers.BaseInitializer.LoversModifier) && QueueParserProperty.m_Visitor)
                {
                    __instance.WinText.Text = "恋人胜利";
                    // The Lovers colour comes from m_Interpreter, keyed by ImageOrientation, not
                    // from candidate.
                    __instance.WinText.Color = AttrClass.m_Interpreter[Consumers.ImageOrientation.LoversModifier]._PropertyOrder;
                    ((Renderer)__instance.BackgroundBar).material.color = AttrClass.m_Interpreter[Consumers.ImageOrientation.LoversModifier]._PropertyOrder;
                }
            }
        }
    }
}
