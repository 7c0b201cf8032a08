using System.Collections.Generic;
using UnhollowerBaseLib;
using UnityEngine;
using TownOfImpostors.Exporters;
using System.Linq;

using Random = System.Random;
using PlayerInfo = GameData.OFKOJOKOOAK;
using System;
using TownOfImpostors.Roles;
using TownOfImpostors.CustomOption;
using TownOfImpostors.Writers;
using TownOfImpostors.Composer;

namespace TownOfImpostors.Classes
{
    /// <summary>
    /// Static registry of the custom roles. Each role entry keeps the list of player ids that hold
    /// it this game, and GetRole and the IsX checks read those lists.
    /// </summary>
    public static class AttrClass
    {
        /// <summary>
        /// Role display data: id number, name, colour, the same colour as an RRGGBBAA hex string,
        /// and texts. _ProcInitializer is false only for Impostor, Jester and Arsonist.
        /// </summary>
        public class DatabaseInitializerConsumer
        {
            public int m_ManagerInitializer;
            public string _StatusInitializer;
            public Color attrInitializer;
            public string _MerchantInitializer;
            public string workerInitializer;
            public bool _ProcInitializer;

            public string m_SingletonOrder;
            public string m_InitializerOrder;
        }
        /// <summary>
        /// Per-role entry. m_RegistryOrder holds the player ids with this role. The two options
        /// give the number of copies to roll and the percent chance for each copy.
        /// </summary>
        public class OrderOrder
        {
            public DatabaseInitializerConsumer m_TaskOrder;
            public List<byte> m_RegistryOrder;
            public BaseInitializer m_MethodOrder;
            public BaseInitializer m_ErrorOrder;
        }
        public class TagPropertyWriter
        {
            public int tokenOrder;
            public string m_ParserOrder;
            public Color _PropertyOrder;
            public string m_ParamOrder;
            public List<byte> identifierOrder;
        }
        /// <summary>
        /// Filled by LoadCustomRoles. Dictionary.Add throws on a duplicate key, so that method must
        /// run only once.
        /// </summary>
        public static Dictionary<IgnoreDelimiterBehavior, OrderOrder> candidate = new Dictionary<IgnoreDelimiterBehavior, OrderOrder>();

        public static Dictionary<TownOfImpostors.Consumers.ImageOrientation, TagPropertyWriter> m_Interpreter = new Dictionary<TownOfImpostors.Consumers.ImageOrientation, TagPropertyWriter>();

        /// <summary>
        /// Crewmate and Impostor are never added to candidate. They serve as display defaults only.
        /// </summary>
        public static DatabaseInitializerConsumer _Specification = new DatabaseInitializerConsumer
        {
            m_ManagerInitializer = 0,
            _StatusInitializer = "Crewmate",
            attrInitializer = Color.white,
            _MerchantInitializer = "FFFFFFFF",
            workerInitializer = $"Complete all your tasks",
            _ProcInitializer = true,
        };

        public static DatabaseInitializerConsumer m_Prototype = new DatabaseInitializerConsumer
        {
            m_ManagerInitializer = 1,
            _StatusInitializer = "Impostor",
            attrInitializer = Color.red,
            _MerchantInitializer = "FF0000FF",
            workerInitializer = $"Kill all the crewmates",
            _ProcInitializer = false
        };

        public static void LoadCustomRoles()
        {
            // The description embeds the impostor hex through interpolation, so m_Prototype must
            // already be initialised. Tags like [FFA100FF] colour the text that follows, and
            // [FFFFFFFF] switches back to white.
            candidate.Add(IgnoreDelimiterBehavior.Sheriff, new OrderOrder
            {
                m_TaskOrder = new DatabaseInitializerConsumer
                {
                    m_ManagerInitializer = 2,
                    _StatusInitializer = "警长",
                    attrInitializer = new Color(1f, 0.63f, 0f, 1f),
                    _MerchantInitializer = "FFA100FF",
                    workerInitializer = $"找到并毙了[{m_Prototype._MerchantInitializer}]内鬼",
                    _ProcInitializer = true,
                    m_SingletonOrder = $"是[FFA100FF]警长[FFFFFFFF].",
                    m_InitializerOrder = $"[FFA100FF]你是警长 \n找到并毙了内鬼[FFFFFFFF]",
                },
                m_RegistryOrder = new List<byte>(),
                m_MethodOrder = BaseInitializer.SheriffCount,
                m_ErrorOrder = BaseInitializer.SheriffChance
            });
            // The hex string mirrors the colour: 33, 66, 255 is 21, 42, FF.
            candidate.Add(IgnoreDelimiterBehavior.Doctor, new OrderOrder
            {
                m_TaskOrder = new DatabaseInitializerConsumer
                {
                    m_ManagerInitializer = 3,
                    _StatusInitializer = "医生",
                    attrInitializer = new Color32(33, 66, 255, 255),
                    _MerchantInitializer = "2142FFFF",
                    workerInitializer = $"你可以复活[FF0000FF]尸体",
                    _ProcInitializer = true,
                    m_SingletonOrder = $"是[2142FFFF]医生[FFFFFFFF].",
                    m_InitializerOrder = $"[2142FFFF]你是医生 \n你可以复活尸体[FFFFFFFF]",
                },
                m_RegistryOrder = new List<byte>(),
                m_MethodOrder = BaseInitializer.DoctorCount,
                m_ErrorOrder = BaseInitializer.DoctorChance
            });
            // The count comes from a toggle option, unlike the count options used for crew roles.
            candidate.Add(IgnoreDelimiterBehavior.Jester, new OrderOrder
            {
                m_TaskOrder = new DatabaseInitializerConsumer
                {
                    m_ManagerInitializer = 4,
                    _StatusInitializer = "小丑",
                    attrInitializer = new Color32(227, 54, 195, 255),
                    _MerchantInitializer = "E336C3FF",
                    workerInitializer = $"想办法被投出去",
                    _ProcInitializer = false,
                    m_SingletonOrder = $"是[E336C3FF]小丑[FFFFFFFF].",
                    m_InitializerOrder = $"[E336C3FF]你是小丑 \n被投出来取胜[FFFFFFFF]",
                },
                m_RegistryOrder = new List<byte>(),
                m_MethodOrder = BaseInitializer.JesterToggle,
                m_ErrorOrder = BaseInitializer.JesterChance
            });
            candidate.Add(IgnoreDelimiterBehavior.Agent, new OrderOrder
            {
                m_TaskOrder = new DatabaseInitializerConsumer
                {
                    m_ManagerInitializer = 5,
                    _StatusInitializer = "特工",
                    attrInitializer = new Color(0.38f, 0.69f, 1f, 1f),
                    _MerchantInitializer = "63B1FFFF",
                    workerInitializer = $"随时随地查看地图信息",
                    _ProcInitializer = true,
                    m_SingletonOrder = $"是[63B1FFFF]特工[FFFFFFFF].",
                    m_InitializerOrder = $"[63B1FFFF]你是特工 \n随时实地查看地图信息[FFFFFFFF]",
                },
                m_RegistryOrder = new List<byte>(),
                m_MethodOrder = BaseInitializer.AgentCount,
                m_ErrorOrder = BaseInitializer.AgentChance
            });
            candidate.Add(IgnoreDelimiterBehavior.Detective, new OrderOrder
            {
                m_TaskOrder = new DatabaseInitializerConsumer
                {
                    m_ManagerInitializer = 6,
                    _StatusInitializer = "侦探",
                    attrInitializer = new Color32(179, 75, 34, 255),
                    _MerchantInitializer = "B34B22FF",
                    workerInitializer = $"你可以看到脚印",
                    _ProcInitializer = true,
                    m_SingletonOrder = $"是[B34B22FF]侦探[FFFFFFFF].",
                    m_InitializerOrder = $"[B34B22FF]你是侦探 \n观察脚印\n报告尸体可获得额外信息[FFFFFFFF]",
                },
                m_RegistryOrder = new List<byte>(),
                m_MethodOrder = BaseInitializer.DetectiveCount,
                m_ErrorOrder = BaseInitializer.DetectiveChance
            });
            candidate.Add(IgnoreDelimiterBehavior.Plumber, new OrderOrder
            {
                m_TaskOrder = new DatabaseInitializerConsumer
                {
                    m_ManagerInitializer = 7,
                    _StatusInitializer = "管道工",
                    attrInitializer = new Color(0.85f, 0.98f, 0.03f, 1f),
                    _MerchantInitializer = "DBFC03FF",
                    workerInitializer = $"你能跳管道",
                    _ProcInitializer = true,
                    m_SingletonOrder = $"是[DBFC03FF]管道工[FFFFFFFF].",
                    m_InitializerOrder = $"[DBFC03FF]你是管道工 \n利用管道来快速移动[FFFFFFFF]",
                },
                m_RegistryOrder = new List<byte>(),
                m_MethodOrder = BaseInitializer.PlumberCount,
                m_ErrorOrder = BaseInitializer.PlumberChance
            });
            // The count comes from a toggle option, the same as Jester.
            candidate.Add(IgnoreDelimiterBehavior.Arsonist, new OrderOrder
            {
                m_TaskOrder = new DatabaseInitializerConsumer
                {
                    m_ManagerInitializer = 8,
                    _StatusInitializer = "纵火犯",
                    attrInitializer = new Color32(242, 81, 36, 255),
                    _MerchantInitializer = "F25124FF",
                    workerInitializer = $"给每人浇油然后一把火烧了",
                    _ProcInitializer = false,
                    m_SingletonOrder = $"是[F25124FF]纵火犯[FFFFFFFF].",
                    m_InitializerOrder = $"[F25124FF]你是纵火犯\n给每个人浇上油\n然后一把火都烧掉[FFFFFFFF]",
                },
                m_RegistryOrder = new List<byte>(),
                m_MethodOrder = BaseInitializer.ArsonistToggle,
                m_ErrorOrder = BaseInitializer.ArsonistChance
            });
            candidate.Add(IgnoreDelimiterBehavior.Informant, new OrderOrder
            {
                m_TaskOrder = new DatabaseInitializerConsumer
                {
                    m_ManagerInitializer = 9,
                    _StatusInitializer = "线人",
                    attrInitializer = new Color32(6, 140, 37, 255),
                    _MerchantInitializer = "068C25FF",
                    workerInitializer = $"完成所有任务来揭露[FF0000FF]内鬼",
                    _ProcInitializer = true,
                    m_SingletonOrder = $"是[068C25FF]线人[FFFFFFFF].",
                    m_InitializerOrder = $"[068C25FF]你说线人 \n完成所有任务\n来发现内鬼身份[FFFFFFFF]",
                },
                m_RegistryOrder = new List<byte>(),
                m_MethodOrder = BaseInitializer.InformantCount,
                m_ErrorOrder = BaseInitializer.InformantChance
            });
            candidate.Add(IgnoreDelimiterBehavior.Trickster, new OrderOrder
            {
                m_TaskOrder = new DatabaseInitializerConsumer
                {
                    m_ManagerInitializer = 10,
                    _StatusInitializer = "骗术师",
                    attrInitializer = new Color32(176, 176, 176, 255),
                    _MerchantInitializer = "B0B0B0FF",
                    workerInitializer = $"创造诱饵来欺骗[FF0000FF]内鬼",
                    _ProcInitializer = true,
                    m_SingletonOrder = $"是[B0B0B0FF]骗术师[FFFFFFFF].",
                    m_InitializerOrder = $"[B0B0B0FF]你是骗术师 \n创造诱饵\n欺骗内鬼[FFFFFFFF]",
                },
                m_RegistryOrder = new List<byte>(),
                m_MethodOrder = BaseInitializer.TricksterCount,
                m_ErrorOrder = BaseInitializer.TricksterChance
            });
        }

        public static void LoadModifiers()
        {
            // Dividing by 255 gives (1, 0.369, 0.863, 1), which matches FF5EDCFF: 94 is 5E and 220
            // is DC.
            m_Interpreter.Add(TownOfImpostors.Consumers.ImageOrientation.Lover, new TagPropertyWriter
            {
                tokenOrder = 0,
                m_ParserOrder = "Lovers",
                _PropertyOrder = new Color(255, 94, 220, byte.MaxValue) / (float)byte.MaxValue,
                m_ParamOrder = $"FF5EDCFF",
                identifierOrder = new List<byte>()
            });
        }

        /// <summary>
        /// Empties only the per-game player lists. The role and modifier entries stay registered.
        /// </summary>
        public static void ClearAllRoles()
        {
            for (int i = 0; i < candidate.Keys.ToList().Count; i++)
            {
                OrderOrder orderOrder = null;
                if (candidate.TryGetValue(candidate.Keys.ToList()[i], out orderOrder))
                    orderOrder.m_RegistryOrder.Clear();
            }
            for (int i = 0; i < m_Interpreter.Keys.ToList().Count; i++)
            {
                TagPropertyWriter tagPropertyWriter = null;
                if (m_Interpreter.TryGetValue(m_Interpreter.Keys.ToList()[i], out tagPropertyWriter))
                    tagPropertyWriter.identifierOrder.Clear();
            }
        }

        /// <summary>
        /// Only role lists are checked. A lover with no role still counts as having no special
        /// role.
        /// </summary>
        public static bool HasNoSpecialRole(this byte playerId)
        {
            var roleKey = candidate.Keys.ToList();
            for (int i = 0; i < roleKey.Count; i++)
            {
                OrderOrder role = null;
                if (candidate.TryGetValue(roleKey[i], out role))
                    if (role.m_RegistryOrder.Contains(playerId)) return false;
            }
            return true;
        }
        /// <summary>
        /// Returns the first role in dictionary order whose list holds the id. Any id in no list
        /// gives Crewmate, and that includes impostors, because the deal never puts them in a list.
        /// </summary>
        public static IgnoreDelimiterBehavior GetRole(this byte playerId)
        {
            var roleKey = candidate.Keys.ToList();
            int i = 0;
            for (; i < roleKey.Count; i++)
            {
                OrderOrder role = null;
                if (candidate.TryGetValue(roleKey[i], out role))
                    if (role.m_RegistryOrder.Contains(playerId)) break;
            }
            if (i == roleKey.Count) return IgnoreDelimiterBehavior.Crewmate;
            return roleKey[i];
        }
        /// <summary>
        /// The indexer throws KeyNotFoundException if LoadCustomRoles has not run yet. The same
        /// applies to the other IsX checks.
        /// </summary>
        public static bool IsAgent(this byte playerId)
        {
            return candidate[IgnoreDelimiterBehavior.Agent].m_RegistryOrder.Contains(playerId);
        }
        public static bool IsSheriff(this byte playerId)
        {
            return candidate[IgnoreDelimiterBehavior.Sheriff].m_RegistryOrder.Contains(playerId);
        }
        public static bool IsDoctor(this byte playerId)
        {
            return candidate[IgnoreDelimiterBehavior.Doctor].m_RegistryOrder.Contains(playerId);
        }
        public static bool IsJester(this byte playerId)
        {
            return candidate[IgnoreDelimiterBehavior.Jester].m_RegistryOrder.Contains(playerId);
        }

        public static bool IsDetective(this byte playerId)
        {
            return candidate[IgnoreDelimiterBehavior.Detective].m_RegistryOrder.Contains(playerId);
        }
        public static bool IsPlumber(this byte playerId)
        {
            return candidate[IgnoreDelimiterBehavior.Plumber].m_RegistryOrder.Contains(playerId);
        }
        public static bool IsArsonist(this byte playerId)
        {
            return candidate[IgnoreDelimiterBehavior.Arsonist].m_RegistryOrder.Contains(playerId);
        }
        public static bool IsInformant(this byte playerId)
        {
            return candidate[IgnoreDelimiterBehavior.Informant].m_RegistryOrder.Contains(playerId);
        }
        public static bool IsTrickster(this byte playerId)
        {
            return candidate[IgnoreDelimiterBehavior.Trickster].m_RegistryOrder.Contains(playerId);
        }
        public static bool IsLover(this byte playerId)
        {
            return m_Interpreter[TownOfImpostors.Consumers.ImageOrientation.Lover].identifierOrder.Contains(playerId);
        }
        public static bool LoversExist()
        {
            return m_Interpreter[TownOfImpostors.Consumers.ImageOrientation.Lover].identifierOrder.Count > 0;
        }

        /// <summary>
        /// Deals the custom roles and the Lovers pair for a new game. It clears the last deal first
        /// and calls IteratorParamRole.RpcSetRoles only at the end, after roles, lovers and the
        /// cached Jester and Arsonist references are all set.
        /// </summary>
        public static void SetSpecialCustomRoles()
        {
            ClearAllRoles();
            var playerList = new List<PlayerInfo>();
            for (int i = 0; i < GameData.Instance.AllPlayers.Count; i++)
                playerList.Add(GameData.Instance.AllPlayers[i]);

            Random random = new Random();
            // Reorders the players by a random.Next() value attached to each, so the order in
            // which players are offered roles changes every game.
            playerList = new List<PlayerInfo>(playerList.Select(x => new Singleton<PlayerInfo, int>(x, random.Next())).OrderBy(x => x.DeleteSingleton()).Select(x => x.CheckSingleton()));

            // Builds the pool of role copies. A role with count 2 and chance 50 adds 0, 1 or 2
            // copies. A chance of 100 always passes, because Range(0f, 100f) never returns more
            // than 100.
            List<IgnoreDelimiterBehavior> countRole = new List<IgnoreDelimiterBehavior>();
            var roleKey = candidate.Keys.ToList();
            for (int i = 0; i < roleKey.Count; i++)
            {
                OrderOrder role = null;
                if (candidate.TryGetValue(roleKey[i], out role))
                {
                    int numister = role.m_MethodOrder.GetValueFromReference();
                    for (int j = 0; j < numister; j++)
                    {
                        var chance = UnityEngine.Random.Range(0f, 100f);
                        if (chance <= role.m_ErrorOrder.GetValueFromReference()) countRole.Add(roleKey[i]);
                    }
                }
            }
            // Hands out pool copies in shuffled player order. Dead, disconnected and impostor
            // players are skipped, and so is anyone already holding a role. If there are fewer
            // eligible players than copies, the spare copies are dropped. If there are fewer
            // copies than players, the rest stay Crewmate.
            for (int i = 0; i < playerList.Count; i++)
            {
                if (!(countRole != null && countRole.Count > 0 && !playerList[i].IsDisconnected() 
                    && !playerList[i].IsDead() && !playerList[i].IsImpostor() && playerList[i].GetPlayerId().HasNoSpecialRole())) continue;

                // The int overload of Range excludes its max, so the index is always valid.
                // Removing the copy means each copy goes to exactly one player.
                int location = UnityEngine.Random.Range(0, countRole.Count);
                IgnoreDelimiterBehavior type = countRole[location];
                countRole.RemoveAt(location);
                candidate[type].m_RegistryOrder.Add(playerList[i].GetPlayerId());
            }
            if (BaseInitializer.LoversModifier.GetBoolFromReference())
            {
                var chance = UnityEngine.Random.Range(0f, 100f);
                if (chance <= BaseInitializer.LoversModifierChance.GetValueFromReference())
                {
                    // Reshuffles so the lovers do not follow the role deal order.
                    playerList = new List<PlayerInfo>(playerList.Select(x => new Singleton<PlayerInfo, int>(x, random.Next())).OrderBy(x => x.DeleteSingleton()).Select(x => x.CheckSingleton()));

                    int count = 0, impostor = 0;
                    for (int i = 0; i < playerList.Count; i++)
                    {
                        // At most one impostor can be a lover. Once one is picked, later impostors
                        // are skipped before the eligibility check.
                        if (impostor == 1 && playerList[i].IsImpostor()) continue;
                        // Jesters and Arsonists are never lovers. If fewer than two players
                        // qualify, only one lover may be recorded.
                        if (!playerList[i].IsDisconnected() && !playerList[i].IsDead() && !playerList[i].GetPlayerId().IsJester() && !playerList[i].GetPlayerId().IsArsonist())
                        {
                            m_Interpreter[TownOfImpostors.Consumers.ImageOrientation.Lover].identifierOrder.Add(playerList[i].GetPlayerId());
                            count++;
                            if (playerList[i].IsImpostor()) impostor++;
                            if (count == 2) break;
                        }
                    }
                }
            }
            // Cleared first so a Jester from the previous game is not kept. Only the first Jester
            // found is stored.
            Properties.GlobalParserProperty._List = null;
            Properties.GlobalParserProperty.m_Facade = null;
            for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
            {
                if (PlayerControl.AllPlayerControls[i].PlayerId.IsJester())
                {
                    Properties.GlobalParserProperty._List = PlayerControl.AllPlayerControls[i];
                    Properties.GlobalParserProperty.m_Facade = Properties.GlobalParserProperty._List.JCLEEAHKPKG;
                    break;
                }
            }
            // Same reset and first-match rule for the Arsonist.
            Models.PropertyTokenModel.m_Queue = null;
            Models.PropertyTokenModel.m_Authentication = null;
            for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
            {
                if (PlayerControl.AllPlayerControls[i].PlayerId.IsArsonist())
                {
                    Models.PropertyTokenModel.m_Queue = PlayerControl.AllPlayerControls[i];
                    Models.PropertyTokenModel.m_Authentication = Models.PropertyTokenModel.m_Queue.JCLEEAHKPKG;
                    break;
                }
            }
            // The object from the previous game is destroyed before the new deal is sent.
            if (Exporters.Product._Indexer != null)
            {
                UnityEngine.Object.Destroy(Exporters.Product._Indexer);
                Exporters.Product._Indexer = null;
            }
            IteratorParamRole.RpcSetRoles();
        }
    }
}
