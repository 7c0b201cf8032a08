/*
 * Holds the static tables behind the custom options menu: a page table, a flat table of option
 * rows, and the add-on entry for Lovers. Each row names its page through _PageId, which matches an
 * m_PageId in m_Pages, so the menu can group rows by page. Game code reads settings through the
 * GetValueFromReference and GetBoolFromReference extension methods, which search optionRows by
 * CustomOptionId. The static initializers read RoleRegistry.roles and RoleRegistry.m_Modifiers, so
 * LoadCustomRoles and LoadModifiers must run before anything touches OptionTables.
 */
using TownOfImpostors.Exporters;
using TownOfImpostors.Models;
using TownOfImpostors.Properties;
using TownOfImpostors.Writers;
using UnityEngine;
using static TownOfImpostors.Writers.CustomOptionId;

namespace TownOfImpostors.Classes
{
    public static class OptionTables
    {
        /// <summary>
        /// Starts at 0, which is the pageNumber of the first entry in m_Pages. No method in this
        /// class changes it or checks it against _MaxPage.
        /// </summary>
        public static int currentPage = 0;
        /// <summary>
        /// Holds the largest pageNumber found by SetMaxHudPage. With the page table as shown it
        /// ends up as 13. It stays 0 if SetMaxHudPage is never called or the table is empty.
        /// </summary>
        public static int _MaxPage = 0;

        /// <summary>
        /// Raises _MaxPage to the highest pageNumber among the pages. It never lowers
        /// the value, so reassigning a smaller page table keeps the old maximum unless the field is
        /// reset to 0 first. Calling it twice on the same table gives the same result.
        /// </summary>
        public static void SetMaxHudPage()
        {
            for (var i = 0; i < m_Pages.Length; i++)
            {
                // A strict comparison, so duplicate pageNumber values don't change the result.
                if (m_Pages[i].pageNumber > _MaxPage)
                    _MaxPage = m_Pages[i].pageNumber;
            }
        }

        /// <summary>
        /// One add-on role entry: a label, two option references, a colour and a text taken from
        /// RoleRegistry.
        /// </summary>
        public class ModifierInfo
        {
            /// <summary>
            /// Set to "恋人" in the one entry, the same text as the Lovers rows on the 额外 page.
            /// </summary>
            public string label;
            /// <summary>
            /// In the one entry shown, this refers to an on/off (TOGGLE) row in optionRows.
            /// </summary>
            public CustomOptionId toggleOption;
            /// <summary>
            /// In the one entry shown, this refers to a PERCENTAGE row whose default is 100. The
            /// getters find it only if that reference is listed in optionRows.
            /// </summary>
            public CustomOptionId _ChanceOption;
            /// <summary>
            /// Copied from the Lovers ModifierEntry when this array is built. Color is a struct, so
            /// a later change to that entry's _Color does not show up here.
            /// </summary>
            public Color m_Color;
            /// <summary>
            /// Also read once at build time, so it keeps the value the Lovers entry had then.
            /// </summary>
            public string m_HexColor;
        }

        /// <summary>
        /// Built when OptionTables is first used. It reads the Lovers entry of
        /// RoleRegistry.m_Modifiers, so that entry must already exist at that point, or type
        /// initialization fails.
        /// </summary>
        public static ModifierInfo[] _Modifiers = new[]
        {
            new ModifierInfo() { label = "恋人", toggleOption = LoversModifier, _ChanceOption = LoversModifierChance, m_Color = RoleRegistry.m_Modifiers[Consumers.ModifierId.Lover]._Color, m_HexColor = RoleRegistry.m_Modifiers[Consumers.ModifierId.Lover].m_HexColor },
        };

        /// <summary>
        /// Display data for one menu page. m_PageId is the key, and the colour is stored twice, as
        /// a hex string and as a Color.
        /// </summary>
        public class OptionPage
        {
            /// <summary>
            /// Rows join a page when their OptionRow._PageId equals this value. Pages with no
            /// matching rows are flagged with hasNoOptions.
            /// </summary>
            public Models.OptionPage m_PageId;
            /// <summary>
            /// Colour as 8 hex digits, red, green, blue, alpha. For example "707070FF" has 0x70 =
            /// 112 per channel, which matches 112f/255 ≈ 0.439 in color.
            /// </summary>
            public string _HexColor;
            /// <summary>
            /// Float RGBA in the range 0 to 1. Each channel is the matching hex pair divided by
            /// 255.
            /// </summary>
            public Color color;
            /// <summary>
            /// In the table shown, pageNumber runs from 0 to 13 with no gaps and equals the entry's
            /// index in m_Pages. SetMaxHudPage takes the largest of these values.
            /// </summary>
            public int pageNumber;
            /// <summary>
            /// True only on the first two pages, 设置 and 总览. No row in optionRows uses either of
            /// them.
            /// </summary>
            public bool hasNoOptions = false;
            /// <summary>
            /// True only on the 额外 page. That page holds the Lovers rows that ModifierInfo refers
            /// to.
            /// </summary>
            public bool _IsModifierPage = false;
            /// <summary>
            /// Matches the Chinese name of m_PageId on every page except 额外, whose label is "额外项".
            /// </summary>
            public string m_Label;
        }

        /// <summary>
        /// Page table. Every _PageId used in optionRows has a page here. Pages 设置 and 总览
        /// have no option rows. The role pages take both colour fields from RoleRegistry, so those
        /// RoleRegistry entries must exist when this array is built.
        /// </summary>
        public static OptionPage[] m_Pages = new[]
        {
            // 设置页面
            new OptionPage() { m_PageId = Models.OptionPage.设置, _HexColor = "FFFFFFFF", color = new Color(1f, 1f, 1f, 1f), pageNumber = 0, hasNoOptions = true, m_Label = "设置" },
            // 总览页面
            new OptionPage() { m_PageId = Models.OptionPage.总览, _HexColor = "FFFFFFFF", color = new Color(1f, 1f, 1f, 1f), pageNumber = 1, hasNoOptions = true, m_Label = "总览" },

            // 基本
            new OptionPage() { m_PageId = Models.OptionPage.基本, _HexColor = "707070FF", color = new Color(112f/255, 112f/255, 112f/255, 1f), pageNumber = 2, m_Label = "基本" },
            new OptionPage() { m_PageId = Models.OptionPage.额外, _HexColor = "707070FF", color = new Color(112f/255, 112f/255, 112f/255, 1f), pageNumber = 3, _IsModifierPage = true, m_Label = "额外项" },

            // 职业
            new OptionPage() { m_PageId = Models.OptionPage.警长, _HexColor =        RoleRegistry.roles[RoleId.Sheriff].m_Info._HexColor, color = RoleRegistry.roles[RoleId.Sheriff].m_Info.color, pageNumber = 4, m_Label = "警长" },
            new OptionPage() { m_PageId = Models.OptionPage.医生, _HexColor =        RoleRegistry.roles[RoleId.Doctor].m_Info._HexColor, color = RoleRegistry.roles[RoleId.Doctor].m_Info.color, pageNumber = 5, m_Label = "医生" },
            new OptionPage() { m_PageId = Models.OptionPage.内鬼, _HexColor =        RoleRegistry.m_ImpostorInfo._HexColor, color = RoleRegistry.m_ImpostorInfo.color, pageNumber = 6, m_Label = "内鬼" },
            new OptionPage() { m_PageId = Models.OptionPage.小丑, _HexColor = RoleRegistry.roles[RoleId.Jester].m_Info._HexColor, color = RoleRegistry.roles[RoleId.Jester].m_Info.color, pageNumber = 7, m_Label = "小丑" },
            new OptionPage() { m_PageId = Models.OptionPage.特工, _HexColor =   RoleRegistry.roles[RoleId.Agent].m_Info._HexColor, color = RoleRegistry.roles[RoleId.Agent].m_Info.color, pageNumber = 8, m_Label = "特工" },
            new OptionPage() { m_PageId = Models.OptionPage.侦探, _HexColor =   RoleRegistry.roles[RoleId.Detective].m_Info._HexColor, color = RoleRegistry.roles[RoleId.Detective].m_Info.color, pageNumber = 9, m_Label = "侦探" },
            new OptionPage() { m_PageId = Models.OptionPage.管道工, _HexColor =   RoleRegistry.roles[RoleId.Plumber].m_Info._HexColor, color = RoleRegistry.roles[RoleId.Plumber].m_Info.color, pageNumber = 10, m_Label = "管道工" },
            new OptionPage() { m_PageId = Models.OptionPage.纵火犯, _HexColor =   RoleRegistry.roles[RoleId.Arsonist].m_Info._HexColor, color = RoleRegistry.roles[RoleId.Arsonist].m_Info.color, pageNumber = 11, m_Label = "纵火犯" },
            new OptionPage() { m_PageId = Models.OptionPage.线人, _HexColor =     RoleRegistry.roles[RoleId.Informant].m_Info._HexColor, color = RoleRegistry.roles[RoleId.Informant].m_Info.color, pageNumber = 12, m_Label = "线人" },
            new OptionPage() { m_PageId = Models.OptionPage.骗术师, _HexColor =   RoleRegistry.roles[RoleId.Trickster].m_Info._HexColor, color = RoleRegistry.roles[RoleId.Trickster].m_Info.color, pageNumber = 13, m_Label = "骗术师" },
        };

        /// <summary>
        /// One option row. _Option is the key the getters search for, and _PageId names
        /// the page the row belongs to.
        /// </summary>
        public class OptionRow
        {
            /// <summary>
            /// Equal to m_Value in every row shown. The getters read only m_Value,
            /// so keep the two equal when editing a default.
            /// </summary>
            public byte defaultValue;
            /// <summary>
            /// Holds the value that GetValueFromReference and GetBoolFromReference return. As a
            /// byte it holds whole numbers from 0 to 255. The TIMER defaults shown are whole
            /// numbers inside _Min to m_Max, for example 25 within 5 to 120.
            /// </summary>
            public byte m_Value;
            /// <summary>
            /// Each value appears in only one row in the table shown. The getters return the first
            /// match, so a later duplicate row would never be read.
            /// </summary>
            public CustomOptionId _Option;
            /// <summary>
            /// Label text. Rows of kind PERCENTAGE start with "%" and rows of kind NUMBER start with
            /// "#". Coloured spans use bracketed 8-digit hex in the same form as
            /// OptionPage._HexColor.
            /// </summary>
            public string _Title;
            /// <summary>
            /// Row kind. TOGGLE rows default to 0 or 1. PERCENTAGE rows default to 100 and leave both range
            /// fields at 0. NUMBER and TIMER rows set a range.
            /// </summary>
            public OptionKind m_Kind;
            /// <summary>
            /// Must equal the m_PageId of an entry in m_Pages, or the row belongs to no page the
            /// table lists.
            /// </summary>
            public Models.OptionPage _PageId;
            /// <summary>
            /// Lower bound of the range. It stays 0 when a row doesn't set it, as on TOGGLE and PERCENTAGE
            /// rows.
            /// </summary>
            public float _Min;
            /// <summary>
            /// Upper bound of the range. It stays 0 on TOGGLE and PERCENTAGE rows. NUMBER rows use
            /// 10, except ArsonistDouseCount, which runs from 1 to 9.
            /// </summary>
            public float m_Max;
            /// <summary>
            /// 2.5 unless a row sets 0.5 or 1. In every TIMER row the default equals _Min
            /// plus a whole multiple of this value, for example 5 + 8 × 2.5 = 25 for
            /// SheriffKillCooldown.
            /// </summary>
            public float step = 2.5f;
        }

        /// <summary>
        /// Scans optionRows from the start and returns the m_Value of the first row whose _Option
        /// matches. For example, SheriffCount returns 1 and SheriffKillCooldown returns 25.
        /// </summary>
        public static byte GetValueFromReference(this CustomOptionId reference)
        {
            // A linear search over the whole table on every call, with no caching. An edit to a
            // row's m_Value is therefore seen by the next call.
            for (var i = 0; i < optionRows.Length; i++)
                if (optionRows[i]._Option == reference)
                    return optionRows[i].m_Value;
            // An option with no row returns 0, the same as a row set to 0. In
            // SetSpecialCustomRoles this means zero copies, or a 0 percent chance.
            return 0;
        }

        /// <summary>
        /// True only when the default is exactly 1. A chance row defaulting to 100, such as
        /// LoversModifierChance, reads as false, so use this only on TOGGLE rows.
        /// </summary>
        public static bool GetBoolFromReference(this CustomOptionId reference)
        {
            // The same first-match scan as GetValueFromReference, but it compares m_Value with 1
            // instead of returning it.
            for (var i = 0; i < optionRows.Length; i++)
                if (optionRows[i]._Option == reference)
                    return optionRows[i].m_Value == 1;
            // An option with no row reads as off.
            return false;
        }

        /// <summary>
        /// Rows are grouped by page in the same order as m_Pages, from 基本 through 骗术师. Jester and
        /// Arsonist have no count row. RoleRegistry uses JesterToggle and ArsonistToggle as their
        /// count options, so a value of 1 rolls one copy and 0 rolls none. LoversModifier defaults
        /// to 0, so Lovers are not dealt unless it is switched on.
        /// </summary>
        public static OptionRow[] optionRows = new[]
        {
            // 基本页面
            new OptionRow() { defaultValue = 1, m_Value = 1, _Option = CustomRoleOnEject, _Title = "特殊职业投出确认", m_Kind = OptionKind.TOGGLE, _PageId = Models.OptionPage.基本 },
            new OptionRow() { defaultValue = 0, m_Value = 0, _Option = SameRolesKnowEachOther, _Title = "相同职业互相明牌", m_Kind = OptionKind.TOGGLE, _PageId = Models.OptionPage.基本 },
            new OptionRow() { defaultValue = 1, m_Value = 1, _Option = CommsSabotageAnonymous, _Title = "通讯破坏造成全体匿名", m_Kind = OptionKind.TOGGLE, _PageId = Models.OptionPage.基本 },
            new OptionRow() { defaultValue = 1, m_Value = 1, _Option = GhostsUseCrewmateVision, _Title = "鬼魂使用船员视野", m_Kind = OptionKind.TOGGLE, _PageId = Models.OptionPage.基本 },
            new OptionRow() { defaultValue = 0, m_Value = 0, _Option = ImpostorsCanKillEachOther, _Title = "内鬼可以互相击杀", m_Kind = OptionKind.TOGGLE, _PageId = Models.OptionPage.基本 },
            new OptionRow() { defaultValue = 0, m_Value = 0, _Option = GameContinuesWithArsonist, _Title = "剩余纵火犯游戏仍然继续", m_Kind = OptionKind.TOGGLE, _PageId = Models.OptionPage.基本 },
            new OptionRow() { defaultValue = 0, m_Value = 0, _Option = DisableBodyReporting, _Title = "关闭报尸体功能", m_Kind = OptionKind.TOGGLE, _PageId = Models.OptionPage.基本 },

            // 额外
            new OptionRow() { defaultValue = 100, m_Value = 100, _Option = LoversModifierChance, _Title = "%[FF5EDCFF]恋人[FFFFFFFF]生成概率", m_Kind = OptionKind.PERCENTAGE, _PageId = Models.OptionPage.额外 },
            new OptionRow() { defaultValue = 0, m_Value = 0, _Option = LoversModifier, _Title = "启用[FF5EDCFF]恋人[FFFFFFFF]", m_Kind = OptionKind.TOGGLE, _PageId = Models.OptionPage.额外 },
            new OptionRow() { defaultValue = 1, m_Value = 1, _Option = LoversDieTogether, _Title = "[FF5EDCFF]恋人[FFFFFFFF] 共死", m_Kind = OptionKind.TOGGLE, _PageId = Models.OptionPage.额外 },

            // 警长
            new OptionRow() { defaultValue = 100, m_Value = 100, _Option = SheriffChance, _Title = "%警长生成概率", m_Kind = OptionKind.PERCENTAGE, _PageId = Models.OptionPage.警长 },
            new OptionRow() { defaultValue = 1, m_Value = 1, _Option = SheriffCount, _Title = "#最大警长数量", m_Kind = OptionKind.NUMBER, _PageId = Models.OptionPage.警长,  _Min = 0f, m_Max = 10f },
            new OptionRow() { defaultValue = 25, m_Value = 25, _Option = SheriffKillCooldown, _Title = "警长击杀冷却", m_Kind = OptionKind.TIMER, _PageId = Models.OptionPage.警长,  _Min = 5f, m_Max = 120f },
            new OptionRow() { defaultValue = 0, m_Value = 0, _Option = ShowSheriff, _Title = "显示警长", m_Kind = OptionKind.TOGGLE, _PageId = Models.OptionPage.警长 },
            new OptionRow() { defaultValue = 1, m_Value = 1, _Option = SheriffCanKillNonImpostors, _Title = "无辜目标也会死亡", m_Kind = OptionKind.TOGGLE, _PageId = Models.OptionPage.警长 },
            new OptionRow() { defaultValue = 1, m_Value = 1, _Option = CanKillJester, _Title = "小丑算作敌人", m_Kind = OptionKind.TOGGLE, _PageId = Models.OptionPage.警长 },
            new OptionRow() { defaultValue = 1, m_Value = 1, _Option = CanKillArsonist, _Title = "纵火犯算作敌人", m_Kind = OptionKind.TOGGLE, _PageId = Models.OptionPage.警长 },

            // 医生
            new OptionRow() { defaultValue = 100, m_Value = 100, _Option = DoctorChance, _Title = "%医生生成概率", m_Kind = OptionKind.PERCENTAGE, _PageId = Models.OptionPage.医生 },
            new OptionRow() { defaultValue = 1, m_Value = 1, _Option = DoctorCount, _Title = "#最大医生数量", m_Kind = OptionKind.NUMBER, _PageId = Models.OptionPage.医生, _Min = 0f, m_Max = 10f },
            new OptionRow() { defaultValue = 30, m_Value = 30, _Option = DoctorReviveCooldown, _Title = "医生复活冷却", m_Kind = OptionKind.TIMER, _PageId = Models.OptionPage.医生,  _Min = 5f, m_Max = 120f },
            new OptionRow() { defaultValue = 0, m_Value = 0, _Option = DoctorReviveTime, _Title = "医生复活时间", m_Kind = OptionKind.TIMER, _PageId = Models.OptionPage.医生,  _Min = 0f, m_Max = 15f, step = 0.5f },
            new OptionRow() { defaultValue = 0, m_Value = 0, _Option = CooldownOnFailedRevive, _Title = "复活失败仍然冷却", m_Kind = OptionKind.TOGGLE, _PageId = Models.OptionPage.医生 },
            new OptionRow() { defaultValue = 1, m_Value = 1, _Option = DoctorDragAndDrop, _Title = "医生拖动尸体能力", m_Kind = OptionKind.TOGGLE, _PageId = Models.OptionPage.医生 },
            new OptionRow() { defaultValue = 1, m_Value = 1, _Option = MedbayReviveOnly, _Title = "必须在医疗室复活", m_Kind = OptionKind.TOGGLE, _PageId = Models.OptionPage.医生 },
            new OptionRow() { defaultValue = 0, m_Value = 0, _Option = LoseRoleOnRevive, _Title = "船员复活时失去特殊职业", m_Kind = OptionKind.TOGGLE, _PageId = Models.OptionPage.医生 },

            // 内鬼
            new OptionRow() { defaultValue = 1, m_Value = 1, _Option = DragAndDropAbility, _Title = "启用拖动尸体能力", m_Kind = OptionKind.TOGGLE, _PageId = Models.OptionPage.内鬼 },
            new OptionRow() { defaultValue = 1, m_Value = 1, _Option = CanVentWithBody, _Title = "可以带尸体跳管道", m_Kind = OptionKind.TOGGLE, _PageId = Models.OptionPage.内鬼 },
            new OptionRow() { defaultValue = 1, m_Value = 1, _Option = DisguiseAbility, _Title = "启用伪装能力", m_Kind = OptionKind.TOGGLE, _PageId = Models.OptionPage.内鬼 },
            new OptionRow() { defaultValue = 15, m_Value = 15, _Option = DisguiseCooldown, _Title = "伪装冷却", m_Kind = OptionKind.TIMER, _PageId = Models.OptionPage.内鬼,  _Min = 5f, m_Max = 120f },
            new OptionRow() { defaultValue = 10, m_Value = 10, _Option = DisguiseDuration, _Title = "伪装时长", m_Kind = OptionKind.TIMER, _PageId = Models.OptionPage.内鬼,  _Min = 5f, m_Max = 120f },
            new OptionRow() { defaultValue = 1, m_Value = 1, _Option = DisposeBodyAbility, _Title = "启用清理尸体能力", m_Kind = OptionKind.TOGGLE, _PageId = Models.OptionPage.内鬼 },
            new OptionRow() { defaultValue = 30, m_Value = 30, _Option = DisposeBodyCooldown, _Title = "清理尸体冷却", m_Kind = OptionKind.TIMER, _PageId = Models.OptionPage.内鬼,  _Min = 5f, m_Max = 120f },
            new OptionRow() { defaultValue = 1, m_Value = 1, _Option = DecoyAbility, _Title = "启用诱饵能力", m_Kind = OptionKind.TOGGLE, _PageId = Models.OptionPage.内鬼 },
            new OptionRow() { defaultValue = 10, m_Value = 10, _Option = DecoyCooldown, _Title = "诱饵冷却", m_Kind = OptionKind.TIMER, _PageId = Models.OptionPage.内鬼,  _Min = 1f, m_Max = 60f, step = 1f },
            new OptionRow() { defaultValue = 30, m_Value = 30, _Option = DecoyDuration, _Title = "诱饵时长", m_Kind = OptionKind.TIMER, _PageId = Models.OptionPage.内鬼,  _Min = 1f, m_Max = 60f, step = 1f },
            new OptionRow() { defaultValue = 1, m_Value = 1, _Option = DecoySwapAbility, _Title = "启用换位能力", m_Kind = OptionKind.TOGGLE, _PageId = Models.OptionPage.内鬼 },
            new OptionRow() { defaultValue = 5, m_Value = 5, _Option = DecoySwapCooldown, _Title = "诱饵换位冷却", m_Kind = OptionKind.TIMER, _PageId = Models.OptionPage.内鬼,  _Min = 1f, m_Max = 60f, step = 1f },
            new OptionRow() { defaultValue = 1, m_Value = 1, _Option = ImpostorComms, _Title = "启用内鬼私聊", m_Kind = OptionKind.TOGGLE, _PageId = Models.OptionPage.内鬼 },

            // 小丑
            new OptionRow() { defaultValue = 100, m_Value = 100, _Option = JesterChance, _Title = "%小丑生成概率", m_Kind = OptionKind.PERCENTAGE, _PageId = Models.OptionPage.小丑 },
            new OptionRow() { defaultValue = 1, m_Value = 1, _Option = JesterToggle, _Title = "启用小丑", m_Kind = OptionKind.TOGGLE, _PageId = Models.OptionPage.小丑 },
            new OptionRow() { defaultValue = 1, m_Value = 1, _Option = JesterCanFixSabotages, _Title = "小丑可以修理破坏", m_Kind = OptionKind.TOGGLE, _PageId = Models.OptionPage.小丑 },
            new OptionRow() { defaultValue = 0, m_Value = 0, _Option = JesterWinsFromSheriffKill, _Title = "小丑警长击杀获胜", m_Kind = OptionKind.TOGGLE, _PageId = Models.OptionPage.小丑 },

            // 特工
            new OptionRow() { defaultValue = 100, m_Value = 100, _Option = AgentChance, _Title = "%特工生成概率", m_Kind = OptionKind.PERCENTAGE, _PageId = Models.OptionPage.特工 },
            new OptionRow() { defaultValue = 1, m_Value = 1, _Option = AgentCount, _Title = "#最大特工数量", m_Kind = OptionKind.NUMBER, _PageId = Models.OptionPage.特工, _Min = 0f, m_Max = 10f },
            new OptionRow() { defaultValue = 5, m_Value = 5, _Option = AgentTechCooldown, _Title = "特工能力冷却", m_Kind = OptionKind.TIMER, _PageId = Models.OptionPage.特工,  _Min = 1f, m_Max = 30f, step = 0.5f },
            new OptionRow() { defaultValue = 1, m_Value = 1, _Option = AgentAdminMapUseToggle, _Title = "可使用主控地图", m_Kind = OptionKind.TOGGLE, _PageId = Models.OptionPage.特工 },
            new OptionRow() { defaultValue = 1, m_Value = 1, _Option = AgentCameraUseToggle, _Title = "可使用摄像头", m_Kind = OptionKind.TOGGLE, _PageId = Models.OptionPage.特工 },
            new OptionRow() { defaultValue = 1, m_Value = 1, _Option = AgentDoorLogsUseToggle, _Title = "可使用门禁记录", m_Kind = OptionKind.TOGGLE, _PageId = Models.OptionPage.特工 },
            new OptionRow() { defaultValue = 1, m_Value = 1, _Option = AgentVitalsUseToggle, _Title = "可使用心跳仪", m_Kind = OptionKind.TOGGLE, _PageId = Models.OptionPage.特工 },
            new OptionRow() { defaultValue = 0, m_Value = 0, _Option = AgentShareCooldown, _Title = "特工能力冷却共享", m_Kind = OptionKind.TOGGLE, _PageId = Models.OptionPage.特工 },

            // 侦探
            new OptionRow() { defaultValue = 100, m_Value = 100, _Option = DetectiveChance, _Title = "%侦探生成概率", m_Kind = OptionKind.PERCENTAGE, _PageId = Models.OptionPage.侦探 },
            new OptionRow() { defaultValue = 1, m_Value = 1, _Option = DetectiveCount, _Title = "#最大侦探数量", m_Kind = OptionKind.NUMBER, _PageId = Models.OptionPage.侦探, _Min = 0f, m_Max = 10f },
            new OptionRow() { defaultValue = 10, m_Value = 10, _Option = FootprintDuration, _Title = "脚印持续时长", m_Kind = OptionKind.TIMER, _PageId = Models.OptionPage.侦探,  _Min = 5f, m_Max = 30f },
            new OptionRow() { defaultValue = 1, m_Value = 1, _Option = AnonymousFootprints, _Title = "匿名脚印", m_Kind = OptionKind.TOGGLE, _PageId = Models.OptionPage.侦探 },
            new OptionRow() { defaultValue = 1, m_Value = 1, _Option = ExtraInformationOnReport, _Title = "报告获得额外信息", m_Kind = OptionKind.TOGGLE, _PageId = Models.OptionPage.侦探 },
            new OptionRow() { defaultValue = 1, m_Value = 1, _Option = KillersLeaveBloodyPrints, _Title = "凶手留下血脚印", m_Kind = OptionKind.TOGGLE, _PageId = Models.OptionPage.侦探 },
            new OptionRow() { defaultValue = 5, m_Value = 5, _Option = BloodyPrintsDuration, _Title = "血脚印持续时长", m_Kind = OptionKind.TIMER, _PageId = Models.OptionPage.侦探,  _Min = 2.5f, m_Max = 30f },
            new OptionRow() { defaultValue = 1, m_Value = 1, _Option = DisguisedFootprints, _Title = "脚印可被伪装", m_Kind = OptionKind.TOGGLE, _PageId = Models.OptionPage.侦探 },

            // 管道工
            new OptionRow() { defaultValue = 100, m_Value = 100, _Option = PlumberChance, _Title = "% 管道工生成概率", m_Kind = OptionKind.PERCENTAGE, _PageId = Models.OptionPage.管道工 },
            new OptionRow() { defaultValue = 1, m_Value = 1, _Option = PlumberCount, _Title = "# 最大管道工数量", m_Kind = OptionKind.NUMBER, _PageId = Models.OptionPage.管道工, _Min = 0f, m_Max = 10f },

            // 纵火犯
            new OptionRow() { defaultValue = 100, m_Value = 100, _Option = ArsonistChance, _Title = "% 纵火犯生成概率", m_Kind = OptionKind.PERCENTAGE, _PageId = Models.OptionPage.纵火犯 },
            new OptionRow() { defaultValue = 1, m_Value = 1, _Option = ArsonistToggle, _Title = "启用纵火犯", m_Kind = OptionKind.TOGGLE, _PageId = Models.OptionPage.纵火犯 },
            new OptionRow() { defaultValue = 5, m_Value = 5, _Option = ArsonistDouseTime, _Title = "浇油时长", m_Kind = OptionKind.TIMER, _PageId = Models.OptionPage.纵火犯,  _Min = 0, m_Max = 15f, step = 0.5f },
            new OptionRow() { defaultValue = 1, m_Value = 1, _Option = ArsonistCanFixSabotages, _Title = "纵火犯可以修理紧急", m_Kind = OptionKind.TOGGLE, _PageId = Models.OptionPage.纵火犯 },
            new OptionRow() { defaultValue = 0, m_Value = 0, _Option = ArsonistMustRefuel, _Title = "纵火犯需要补油", m_Kind = OptionKind.TOGGLE, _PageId = Models.OptionPage.纵火犯 },
            new OptionRow() { defaultValue = 3, m_Value = 3, _Option = ArsonistDouseCount, _Title = "#油箱大小", m_Kind = OptionKind.NUMBER, _PageId = Models.OptionPage.纵火犯,  _Min = 1f, m_Max = 9f },

            // 线人
            new OptionRow() { defaultValue = 100, m_Value = 100, _Option = InformantChance, _Title = "%线人生成概率", m_Kind = OptionKind.PERCENTAGE, _PageId = Models.OptionPage.线人 },
            new OptionRow() { defaultValue = 1, m_Value = 1, _Option = InformantCount, _Title = "#最大线人数量", m_Kind = OptionKind.NUMBER, _PageId = Models.OptionPage.线人, _Min = 0f, m_Max = 10f },
            new OptionRow() { defaultValue = 1, m_Value = 1, _Option = ImpostorNotified, _Title = "内鬼会被通知", m_Kind = OptionKind.TOGGLE, _PageId = Models.OptionPage.线人 },
            new OptionRow() { defaultValue = 1, m_Value = 1, _Option = TasksLeftWhenImpostorsNotified, _Title = "#剩下多少任务内鬼会被通知", m_Kind = OptionKind.NUMBER, _PageId = Models.OptionPage.线人, _Min = 0f, m_Max = 10f },
            new OptionRow() { defaultValue = 0, m_Value = 0, _Option = ShowInformantArrows, _Title = "显示箭头(线人及内鬼)", m_Kind = OptionKind.TOGGLE, _PageId = Models.OptionPage.线人 },
            new OptionRow() { defaultValue = 0, m_Value = 0, _Option = SeeJesterAfterTasks, _Title = "任务完成后显示小丑", m_Kind = OptionKind.TOGGLE, _PageId = Models.OptionPage.线人 },
            new OptionRow() { defaultValue = 0, m_Value = 0, _Option = SeeArsonistAfterTasks, _Title = "任务完成后显示纵火犯", m_Kind = OptionKind.TOGGLE, _PageId = Models.OptionPage.线人 },
            new OptionRow() { defaultValue = 0, m_Value = 0, _Option = SeeCrewmatesAfterTasks, _Title = "任务完成后显示船员职业", m_Kind = OptionKind.TOGGLE, _PageId = Models.OptionPage.线人 },
            new OptionRow() { defaultValue = 1, m_Value = 1, _Option = HighlightNamesInMeetings, _Title = "会议时高亮目标名字", m_Kind = OptionKind.TOGGLE, _PageId = Models.OptionPage.线人 },

            // 骗术师
            new OptionRow() { defaultValue = 100, m_Value = 100, _Option = TricksterChance, _Title = "%骗术师生成概率", m_Kind = OptionKind.PERCENTAGE, _PageId = Models.OptionPage.骗术师 },
            new OptionRow() { defaultValue = 1, m_Value = 1, _Option = TricksterCount, _Title = "#最大骗术师数量", m_Kind = OptionKind.NUMBER, _PageId = Models.OptionPage.骗术师, _Min = 0f, m_Max = 10f },
            new OptionRow() { defaultValue = 10, m_Value = 10, _Option = TricksterDecoyCooldown, _Title = "骗术师诱饵冷却", m_Kind = OptionKind.TIMER, _PageId = Models.OptionPage.骗术师,  _Min = 1f, m_Max = 60f, step = 1f },
            new OptionRow() { defaultValue = 30, m_Value = 30, _Option = TricksterDecoyDuration, _Title = "骗术师诱饵时长", m_Kind = OptionKind.TIMER, _PageId = Models.OptionPage.骗术师,  _Min = 1f, m_Max = 60f, step = 1f },
            new OptionRow() { defaultValue = 1, m_Value = 1, _Option = TricksterSwapAbility, _Title = "启用骗术师换位能力", m_Kind = OptionKind.TOGGLE, _PageId = Models.OptionPage.骗术师 },
            new OptionRow() { defaultValue = 5, m_Value = 5, _Option = TricksterSwapCooldown, _Title = "骗术师换位冷却", m_Kind = OptionKind.TIMER, _PageId = Models.OptionPage.骗术师,  _Min = 1f, m_Max = 60f, step = 1f },
        };
    }
}
