/*
 * Keeps the custom role and modifier tables, keyed by RoleId and ModifierId, and records which
 * player ids hold each one. LoadCustomRoles and LoadModifiers fill the dictionaries. They must run
 * once before any lookup and before OptionTables is first used, because its initializers read
 * these entries. SetSpecialCustomRoles clears the last deal and shuffles the players. It builds a
 * pool of roles from the count and chance options read through OptionTables, deals from it, and
 * may pick a Lovers pair. It then caches the Jester and Arsonist controls and calls
 * RpcHandler.RpcSetRoles. The Is and Get helpers answer questions by searching these player id
 * lists.
 */
using System.Collections.Generic;
using UnhollowerBaseLib;
using UnityEngine;
using TownOfImpostors.Exporters;
using System.Linq;

using Random = System.Random;
using PlayerInfo = GameData.OFKOJOKOOAK;
using System;
using TownOfImpostors.Roles;
using TownOfImpostors.Writers;
using TownOfImpostors.Composer;

namespace TownOfImpostors.Classes
{
    public static class RoleRegistry
    {
        /// <summary>
        /// Role display data: id number, name, colour, the same colour as an RRGGBBAA hex string,
        /// and texts. _IsCrewmate is false only for Impostor, Jester and Arsonist.
        /// </summary>
        public class RoleInfo
        {
            /// <summary>
            /// 0 is Crewmate and 1 is Impostor. The nine custom roles use 2 to 10 in the order
            /// LoadCustomRoles adds them.
            /// </summary>
            public int m_Id;
            public string _Name;
            /// <summary>
            /// For Sheriff, Color(1, 0.63, 0, 1) sits beside FFA100FF. A1 is 161, and 161/255 ≈
            /// 0.631.
            /// </summary>
            public Color color;
            public string _HexColor;
            /// <summary>
            /// May hold colour tags. The Sheriff intro embeds m_ImpostorInfo._HexColor in brackets.
            /// </summary>
            public string introText;
            public bool _IsCrewmate;

            /// <summary>
            /// Each custom role's text ends with [FFFFFFFF], which switches any text after it back
            /// to white. The two default infos leave it null.
            /// </summary>
            public string m_EjectText;
            /// <summary>
            /// Wraps the whole text in the role colour. "\n" starts a new line.
            /// </summary>
            public string m_TaskText;
        }
        /// <summary>
        /// Per-role entry. m_PlayerIds holds the player ids with this role. The two options
        /// give the number of copies to roll and the percent chance for each copy.
        /// </summary>
        public class RoleEntry
        {
            /// <summary>
            /// OptionTables reads _HexColor and color from this object to colour the role's page.
            /// </summary>
            public RoleInfo m_Info;
            /// <summary>
            /// Starts as an empty list for each role. ClearAllRoles empties it, and
            /// SetSpecialCustomRoles fills it.
            /// </summary>
            public List<byte> m_PlayerIds;
            /// <summary>
            /// The value read gives the number of copies to roll. For Jester and Arsonist it is a
            /// TOGGLE row, so the count is 0 or 1.
            /// </summary>
            public CustomOptionId m_CountOption;
            /// <summary>
            /// Its value is compared with a draw from 0 to 100, once for each copy.
            /// </summary>
            public CustomOptionId m_ChanceOption;
        }
        /// <summary>
        /// The same shape as RoleEntry but without texts or options. Lovers is the only entry
        /// LoadModifiers adds.
        /// </summary>
        public class ModifierEntry
        {
            public int id;
            public string m_Name;
            public Color _Color;
            public string m_HexColor;
            public List<byte> playerIds;
        }
        /// <summary>
        /// Empty until LoadCustomRoles runs. The dictionary's key order decides the order in which
        /// the pool is built and which role GetRole checks first.
        /// </summary>
        public static Dictionary<RoleId, RoleEntry> roles = new Dictionary<RoleId, RoleEntry>();

        public static Dictionary<TownOfImpostors.Consumers.ModifierId, ModifierEntry> m_Modifiers = new Dictionary<TownOfImpostors.Consumers.ModifierId, ModifierEntry>();

        /// <summary>
        /// Crewmate and Impostor are never added to roles. They serve as display defaults only.
        /// </summary>
        public static RoleInfo _CrewmateInfo = new RoleInfo
        {
            m_Id = 0,
            _Name = "Crewmate",
            color = Color.white,
            _HexColor = "FFFFFFFF",
            introText = $"Complete all your tasks",
            _IsCrewmate = true,
        };

        /// <summary>
        /// OptionTables colours the 内鬼 page with this object, and the Sheriff intro embeds its hex.
        /// Both need it set before they are used.
        /// </summary>
        public static RoleInfo m_ImpostorInfo = new RoleInfo
        {
            m_Id = 1,
            _Name = "Impostor",
            color = Color.red,
            _HexColor = "FF0000FF",
            introText = $"Kill all the crewmates",
            _IsCrewmate = false
        };

        /// <summary>
        /// Adds nine roles through Dictionary.Add. A second call throws ArgumentException on the
        /// first duplicate key, so call it once before OptionTables is touched.
        /// </summary>
        public static void LoadCustomRoles()
        {
            // The description embeds the impostor hex through interpolation, so m_ImpostorInfo must
            // already be initialised. Tags like [FFA100FF] colour the text that follows, and
            // [FFFFFFFF] switches back to white.
            roles.Add(RoleId.Sheriff, new RoleEntry
            {
                m_Info = new RoleInfo
                {
                    m_Id = 2,
                    _Name = "警长",
                    color = new Color(1f, 0.63f, 0f, 1f),
                    _HexColor = "FFA100FF",
                    introText = $"找到并毙了[{m_ImpostorInfo._HexColor}]内鬼",
                    _IsCrewmate = true,
                    m_EjectText = $"是[FFA100FF]警长[FFFFFFFF].",
                    m_TaskText = $"[FFA100FF]你是警长 \n找到并毙了内鬼[FFFFFFFF]",
                },
                m_PlayerIds = new List<byte>(),
                m_CountOption = CustomOptionId.SheriffCount,
                m_ChanceOption = CustomOptionId.SheriffChance
            });
            // Color32(33, 66, 255, 255) is 0x21, 0x42, 0xFF, the same colour as 2142FFFF. It
            // converts to Color implicitly.
            roles.Add(RoleId.Doctor, new RoleEntry
            {
                m_Info = new RoleInfo
                {
                    m_Id = 3,
                    _Name = "医生",
                    color = new Color32(33, 66, 255, 255),
                    _HexColor = "2142FFFF",
                    introText = $"你可以复活[FF0000FF]尸体",
                    _IsCrewmate = true,
                    m_EjectText = $"是[2142FFFF]医生[FFFFFFFF].",
                    m_TaskText = $"[2142FFFF]你是医生 \n你可以复活尸体[FFFFFFFF]",
                },
                m_PlayerIds = new List<byte>(),
                m_CountOption = CustomOptionId.DoctorCount,
                m_ChanceOption = CustomOptionId.DoctorChance
            });
            // Not a crewmate. Its count comes from JesterToggle, so at most one Jester is pooled.
            roles.Add(RoleId.Jester, new RoleEntry
            {
                m_Info = new RoleInfo
                {
                    m_Id = 4,
                    _Name = "小丑",
                    color = new Color32(227, 54, 195, 255),
                    _HexColor = "E336C3FF",
                    introText = $"想办法被投出去",
                    _IsCrewmate = false,
                    m_EjectText = $"是[E336C3FF]小丑[FFFFFFFF].",
                    m_TaskText = $"[E336C3FF]你是小丑 \n被投出来取胜[FFFFFFFF]",
                },
                m_PlayerIds = new List<byte>(),
                m_CountOption = CustomOptionId.JesterToggle,
                m_ChanceOption = CustomOptionId.JesterChance
            });
            roles.Add(RoleId.Agent, new RoleEntry
            {
                m_Info = new RoleInfo
                {
                    m_Id = 5,
                    _Name = "特工",
                    color = new Color(0.38f, 0.69f, 1f, 1f),
                    _HexColor = "63B1FFFF",
                    introText = $"随时随地查看地图信息",
                    _IsCrewmate = true,
                    m_EjectText = $"是[63B1FFFF]特工[FFFFFFFF].",
                    m_TaskText = $"[63B1FFFF]你是特工 \n随时实地查看地图信息[FFFFFFFF]",
                },
                m_PlayerIds = new List<byte>(),
                m_CountOption = CustomOptionId.AgentCount,
                m_ChanceOption = CustomOptionId.AgentChance
            });
            // Color32(179, 75, 34) is B3 4B 22 in hex, the same as the stored string.
            roles.Add(RoleId.Detective, new RoleEntry
            {
                m_Info = new RoleInfo
                {
                    m_Id = 6,
                    _Name = "侦探",
                    color = new Color32(179, 75, 34, 255),
                    _HexColor = "B34B22FF",
                    introText = $"你可以看到脚印",
                    _IsCrewmate = true,
                    m_EjectText = $"是[B34B22FF]侦探[FFFFFFFF].",
                    m_TaskText = $"[B34B22FF]你是侦探 \n观察脚印\n报告尸体可获得额外信息[FFFFFFFF]",
                },
                m_PlayerIds = new List<byte>(),
                m_CountOption = CustomOptionId.DetectiveCount,
                m_ChanceOption = CustomOptionId.DetectiveChance
            });
            roles.Add(RoleId.Plumber, new RoleEntry
            {
                m_Info = new RoleInfo
                {
                    m_Id = 7,
                    _Name = "管道工",
                    color = new Color(0.85f, 0.98f, 0.03f, 1f),
                    _HexColor = "DBFC03FF",
                    introText = $"你能跳管道",
                    _IsCrewmate = true,
                    m_EjectText = $"是[DBFC03FF]管道工[FFFFFFFF].",
                    m_TaskText = $"[DBFC03FF]你是管道工 \n利用管道来快速移动[FFFFFFFF]",
                },
                m_PlayerIds = new List<byte>(),
                m_CountOption = CustomOptionId.PlumberCount,
                m_ChanceOption = CustomOptionId.PlumberChance
            });
            // Like Jester, a non-crewmate whose count option is a toggle, ArsonistToggle.
            roles.Add(RoleId.Arsonist, new RoleEntry
            {
                m_Info = new RoleInfo
                {
                    m_Id = 8,
                    _Name = "纵火犯",
                    color = new Color32(242, 81, 36, 255),
                    _HexColor = "F25124FF",
                    introText = $"给每人浇油然后一把火烧了",
                    _IsCrewmate = false,
                    m_EjectText = $"是[F25124FF]纵火犯[FFFFFFFF].",
                    m_TaskText = $"[F25124FF]你是纵火犯\n给每个人浇上油\n然后一把火都烧掉[FFFFFFFF]",
                },
                m_PlayerIds = new List<byte>(),
                m_CountOption = CustomOptionId.ArsonistToggle,
                m_ChanceOption = CustomOptionId.ArsonistChance
            });
            // Color32(6, 140, 37) is 06 8C 25 in hex, the same as 068C25FF.
            roles.Add(RoleId.Informant, new RoleEntry
            {
                m_Info = new RoleInfo
                {
                    m_Id = 9,
                    _Name = "线人",
                    color = new Color32(6, 140, 37, 255),
                    _HexColor = "068C25FF",
                    introText = $"完成所有任务来揭露[FF0000FF]内鬼",
                    _IsCrewmate = true,
                    m_EjectText = $"是[068C25FF]线人[FFFFFFFF].",
                    m_TaskText = $"[068C25FF]你说线人 \n完成所有任务\n来发现内鬼身份[FFFFFFFF]",
                },
                m_PlayerIds = new List<byte>(),
                m_CountOption = CustomOptionId.InformantCount,
                m_ChanceOption = CustomOptionId.InformantChance
            });
            // Color32(176, 176, 176) is B0 in each channel.
            roles.Add(RoleId.Trickster, new RoleEntry
            {
                m_Info = new RoleInfo
                {
                    m_Id = 10,
                    _Name = "骗术师",
                    color = new Color32(176, 176, 176, 255),
                    _HexColor = "B0B0B0FF",
                    introText = $"创造诱饵来欺骗[FF0000FF]内鬼",
                    _IsCrewmate = true,
                    m_EjectText = $"是[B0B0B0FF]骗术师[FFFFFFFF].",
                    m_TaskText = $"[B0B0B0FF]你是骗术师 \n创造诱饵\n欺骗内鬼[FFFFFFFF]",
                },
                m_PlayerIds = new List<byte>(),
                m_CountOption = CustomOptionId.TricksterCount,
                m_ChanceOption = CustomOptionId.TricksterChance
            });
        }

        /// <summary>
        /// Must run before OptionTables is first used, because _Modifiers reads the Lover entry.
        /// Calling it twice throws on the duplicate key.
        /// </summary>
        public static void LoadModifiers()
        {
            // Dividing Color(255, 94, 220, 255) by 255 gives about (1, 0.369, 0.863, 1). 0x5E is
            // 94 and 0xDC is 220, the same colour as FF5EDCFF.
            m_Modifiers.Add(TownOfImpostors.Consumers.ModifierId.Lover, new ModifierEntry
            {
                id = 0,
                m_Name = "Lovers",
                _Color = new Color(255, 94, 220, byte.MaxValue) / byte.MaxValue,
                m_HexColor = $"FF5EDCFF",
                playerIds = new List<byte>()
            });
        }

        /// <summary>
        /// Empties every player list but keeps the entries, so the Is helpers keep working
        /// afterwards. TryGetValue always succeeds here, because each key comes from the dictionary
        /// itself.
        /// </summary>
        public static void ClearAllRoles()
        {
            for (int i = 0; i < roles.Keys.ToList().Count; i++)
            {
                RoleEntry roleEntry = null;
                if (roles.TryGetValue(roles.Keys.ToList()[i], out roleEntry))
                    roleEntry.m_PlayerIds.Clear();
            }
            for (int i = 0; i < m_Modifiers.Keys.ToList().Count; i++)
            {
                ModifierEntry modifierEntry = null;
                if (m_Modifiers.TryGetValue(m_Modifiers.Keys.ToList()[i], out modifierEntry))
                    modifierEntry.playerIds.Clear();
            }
        }

        /// <summary>
        /// True when the id is in no role's list. Modifiers are not checked, so a Lover with no
        /// role also returns true.
        /// </summary>
        public static bool HasNoSpecialRole(this byte playerId)
        {
            var roleKey = roles.Keys.ToList();
            for (int i = 0; i < roleKey.Count; i++)
            {
                RoleEntry role = null;
                if (roles.TryGetValue(roleKey[i], out role))
                    if (role.m_PlayerIds.Contains(playerId)) return false;
            }
            return true;
        }
        /// <summary>
        /// Returns the first role whose list holds the id. Impostors are never dealt a role in
        /// SetSpecialCustomRoles, so they also get RoleId.Crewmate unless a list is changed
        /// elsewhere.
        /// </summary>
        public static RoleId GetRole(this byte playerId)
        {
            var roleKey = roles.Keys.ToList();
            int i = 0;
            for (; i < roleKey.Count; i++)
            {
                RoleEntry role = null;
                if (roles.TryGetValue(roleKey[i], out role))
                    if (role.m_PlayerIds.Contains(playerId)) break;
            }
            // The loop reached the end without a break, which means no role holds this player.
            if (i == roleKey.Count) return RoleId.Crewmate;
            return roleKey[i];
        }
        /// <summary>
        /// This helper and the ones below index the dictionary directly. They throw
        /// KeyNotFoundException if LoadCustomRoles, or LoadModifiers for IsLover, has not run.
        /// </summary>
        public static bool IsAgent(this byte playerId)
        {
            return roles[RoleId.Agent].m_PlayerIds.Contains(playerId);
        }
        public static bool IsSheriff(this byte playerId)
        {
            return roles[RoleId.Sheriff].m_PlayerIds.Contains(playerId);
        }
        public static bool IsDoctor(this byte playerId)
        {
            return roles[RoleId.Doctor].m_PlayerIds.Contains(playerId);
        }
        public static bool IsJester(this byte playerId)
        {
            return roles[RoleId.Jester].m_PlayerIds.Contains(playerId);
        }

        public static bool IsDetective(this byte playerId)
        {
            return roles[RoleId.Detective].m_PlayerIds.Contains(playerId);
        }
        public static bool IsPlumber(this byte playerId)
        {
            return roles[RoleId.Plumber].m_PlayerIds.Contains(playerId);
        }
        public static bool IsArsonist(this byte playerId)
        {
            return roles[RoleId.Arsonist].m_PlayerIds.Contains(playerId);
        }
        public static bool IsInformant(this byte playerId)
        {
            return roles[RoleId.Informant].m_PlayerIds.Contains(playerId);
        }
        public static bool IsTrickster(this byte playerId)
        {
            return roles[RoleId.Trickster].m_PlayerIds.Contains(playerId);
        }
        public static bool IsLover(this byte playerId)
        {
            return m_Modifiers[TownOfImpostors.Consumers.ModifierId.Lover].playerIds.Contains(playerId);
        }
        /// <summary>
        /// True with even one lover, which can happen when only one player qualified in
        /// SetSpecialCustomRoles.
        /// </summary>
        public static bool LoversExist()
        {
            return m_Modifiers[TownOfImpostors.Consumers.ModifierId.Lover].playerIds.Count > 0;
        }

        /// <summary>
        /// Deals the custom roles and the Lovers pair for a new game. It clears the last deal first
        /// and calls RpcHandler.RpcSetRoles only at the end, after roles, lovers and the
        /// cached Jester and Arsonist references are all set.
        /// </summary>
        public static void SetSpecialCustomRoles()
        {
            // Must come first, or ids from the last game would make HasNoSpecialRole false and
            // block the player from being dealt.
            ClearAllRoles();
            var playerList = new List<PlayerInfo>();
            for (int i = 0; i < GameData.Instance.AllPlayers.Count; i++)
                playerList.Add(GameData.Instance.AllPlayers[i]);

            // System.Random drives the two shuffles. UnityEngine.Random drives the chance rolls
            // and the picks from the pool.
            Random random = new Random();
            // Pairs each player with a random.Next() key and orders the list by it, which puts the
            // players in random order.
            playerList = new List<PlayerInfo>(playerList.Select(x => new ValueOrderPair<PlayerInfo, int>(x, random.Next())).OrderBy(x => x.GetOrder()).Select(x => x.GetValue()));

            List<RoleId> rolePool = new List<RoleId>();
            var roleKey = roles.Keys.ToList();
            for (int i = 0; i < roleKey.Count; i++)
            {
                RoleEntry role = null;
                if (roles.TryGetValue(roleKey[i], out role))
                {
                    // Each copy rolls its own chance. With SheriffCount 3 and SheriffChance 50,
                    // the pool gets from 0 to 3 Sheriff entries. With count 1 and chance 100, it
                    // always gets one.
                    int copies = role.m_CountOption.GetValueFromReference();
                    for (int j = 0; j < copies; j++)
                    {
                        // The float Range includes both ends, so a chance of 100 always adds the
                        // copy. A chance of 0 adds it only when the draw is exactly 0.
                        var chance = UnityEngine.Random.Range(0f, 100f);
                        if (chance <= role.m_ChanceOption.GetValueFromReference()) rolePool.Add(roleKey[i]);
                    }
                }
            }
            // Players are dealt in shuffled order. Once the pool runs out, later players stay
            // Crewmate. If the pool is larger than the number of eligible players, the entries
            // left over are dropped.
            for (int i = 0; i < playerList.Count; i++)
            {
                // Skips players who are disconnected, dead, Impostor or already holding a role, so
                // each player gets at most one role.
                if (!(rolePool != null && rolePool.Count > 0 && !playerList[i].IsDisconnected() 
                    && !playerList[i].IsDead() && !playerList[i].IsImpostor() && playerList[i].GetPlayerId().HasNoSpecialRole())) continue;

                // The int Range excludes its upper end, so poolIndex runs from 0 to Count - 1. The
                // entry drawn is removed so it cannot be dealt twice.
                int poolIndex = UnityEngine.Random.Range(0, rolePool.Count);
                RoleId dealtRole = rolePool[poolIndex];
                rolePool.RemoveAt(poolIndex);
                roles[dealtRole].m_PlayerIds.Add(playerList[i].GetPlayerId());
            }
            // LoversModifier defaults to 0, so this block is skipped unless the option is switched
            // on.
            if (CustomOptionId.LoversModifier.GetBoolFromReference())
            {
                var chance = UnityEngine.Random.Range(0f, 100f);
                if (chance <= CustomOptionId.LoversModifierChance.GetValueFromReference())
                {
                    // A fresh shuffle, so the Lovers do not depend on the order used for dealing
                    // roles.
                    playerList = new List<PlayerInfo>(playerList.Select(x => new ValueOrderPair<PlayerInfo, int>(x, random.Next())).OrderBy(x => x.GetOrder()).Select(x => x.GetValue()));

                    int loverCount = 0, impostorLovers = 0;
                    for (int i = 0; i < playerList.Count; i++)
                    {
                        // Once one impostor is a Lover, later impostors are skipped, so a pair
                        // holds at most one impostor.
                        if (impostorLovers == 1 && playerList[i].IsImpostor()) continue;
                        // Jester and Arsonist holders can't be Lovers, but other custom roles can.
                        if (!playerList[i].IsDisconnected() && !playerList[i].IsDead() && !playerList[i].GetPlayerId().IsJester() && !playerList[i].GetPlayerId().IsArsonist())
                        {
                            m_Modifiers[TownOfImpostors.Consumers.ModifierId.Lover].playerIds.Add(playerList[i].GetPlayerId());
                            loverCount++;
                            if (playerList[i].IsImpostor()) impostorLovers++;
                            // Stops at two. If fewer players qualify, only those found are added.
                            if (loverCount == 2) break;
                        }
                    }
                }
            }
            // Cleared first so that, with no Jester dealt, the cached references stay null instead
            // of pointing at last game's player.
            Properties.JesterRole._Jester = null;
            Properties.JesterRole.m_JesterInfo = null;
            // Caches the first control whose PlayerId holds the role, along with its JCLEEAHKPKG.
            for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
            {
                if (PlayerControl.AllPlayerControls[i].PlayerId.IsJester())
                {
                    Properties.JesterRole._Jester = PlayerControl.AllPlayerControls[i];
                    Properties.JesterRole.m_JesterInfo = Properties.JesterRole._Jester.JCLEEAHKPKG;
                    break;
                }
            }
            // The same reset-then-find pattern as for Jester, using the Arsonist list.
            Models.ArsonistRole.m_Arsonist = null;
            Models.ArsonistRole.m_ArsonistInfo = null;
            for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
            {
                if (PlayerControl.AllPlayerControls[i].PlayerId.IsArsonist())
                {
                    Models.ArsonistRole.m_Arsonist = PlayerControl.AllPlayerControls[i];
                    Models.ArsonistRole.m_ArsonistInfo = Models.ArsonistRole.m_Arsonist.JCLEEAHKPKG;
                    break;
                }
            }
            // Destroys the chat Lovers button left from the last game and clears the reference.
            if (Exporters.ChatPatches._LoverToggleButton != null)
            {
                UnityEngine.Object.Destroy(Exporters.ChatPatches._LoverToggleButton);
                Exporters.ChatPatches._LoverToggleButton = null;
            }
            // Runs after every list and cache above is filled, so the call sees the final deal.
            RpcHandler.RpcSetRoles();
        }
    }
}
