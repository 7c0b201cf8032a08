using TownOfImpostors.Exporters;
using TownOfImpostors.Models;
using TownOfImpostors.Properties;
using TownOfImpostors.Writers;
using UnityEngine;
using static TownOfImpostors.Writers.BaseInitializer;

namespace TownOfImpostors.Classes
{
    /// <summary>
    /// Static tables for the settings menu: the pages, the add-on roles and every option row. A few
    /// helpers read from these tables.
    /// </summary>
    public static class WorkerClass
    {
        public static int recordInitializer = 0;
        /// <summary>
        /// Holds the largest clientOrder found by SetMaxHudPage. With the page table as shown it
        /// ends up as 13. It stays 0 if SetMaxHudPage is never called or the table is empty.
        /// </summary>
        public static int _CallbackInitializer = 0;

        /// <summary>
        /// Raises _CallbackInitializer to the highest clientOrder among the pages. It never lowers
        /// the value, so reassigning a smaller page table keeps the old maximum unless the field is
        /// reset to 0 first. Calling it twice on the same table gives the same result.
        /// </summary>
        public static void SetMaxHudPage()
        {
            for (var i = 0; i < m_ProducerInitializer.Length; i++)
            {
                // A strict comparison, so duplicate clientOrder values don't change the result.
                if (m_ProducerInitializer[i].clientOrder > _CallbackInitializer)
                    _CallbackInitializer = m_ProducerInitializer[i].clientOrder;
            }
        }

        /// <summary>
        /// One add-on role entry: a label, two option references, a colour and a text taken from
        /// AttrClass.
        /// </summary>
        public class ProccesorOrder
        {
            public string listOrder;
            /// <summary>
            /// In the one entry shown, this refers to an on/off (IL) row in factoryInitializer.
            /// </summary>
            public BaseInitializer facadeOrder;
            /// <summary>
            /// In the one entry shown, this refers to an input_ row whose default is 100. The
            /// getters find it only if that reference is listed in factoryInitializer.
            /// </summary>
            public BaseInitializer _AccountOrder;
            public Color m_ValOrder;
            public string m_AnnotationOrder;
        }

        /// <summary>
        /// Built when WorkerClass is first used. It reads AttrClass.m_Interpreter[0], so that entry
        /// must already exist at that point, or type initialization fails.
        /// </summary>
        public static ProccesorOrder[] _ExceptionInitializer = new[]
        {
            new ProccesorOrder() { listOrder = "恋人", facadeOrder = LoversModifier, _AccountOrder = LoversModifierChance, m_ValOrder = AttrClass.m_Interpreter[0]._PropertyOrder, m_AnnotationOrder = AttrClass.m_Interpreter[0].m_ParamOrder },
        };

        /// <summary>
        /// One menu page. The hex string and the Color describe the same colour and have to be kept
        /// in step.
        /// </summary>
        public class StrategyOrder
        {
            public ParamTokenModel m_ClassOrder;
            /// <summary>
            /// Colour as 8 hex digits, red, green, blue, alpha. For example "707070FF" has 0x70 =
            /// 112 per channel, which matches 112f/255 ≈ 0.439 in creatorOrder.
            /// </summary>
            public string _ThreadOrder;
            public Color creatorOrder;
            /// <summary>
            /// Page position. The table numbers its pages 0 to 13 with no gaps, and SetMaxHudPage
            /// takes the largest, so a new page needs the next free number.
            /// </summary>
            public int clientOrder;
            /// <summary>
            /// Defaults to false. Only the first two pages in the table set it to true.
            /// </summary>
            public bool serviceOrder = false;
            /// <summary>
            /// Defaults to false. Only the 额外 page sets it to true.
            /// </summary>
            public bool _SchemaOrder = false;
            public string m_StructOrder;
        }

        /// <summary>
        /// Page table. Every _MockOrder used in factoryInitializer has a page here. Pages 设置 and 总览
        /// have no option rows. The role pages take both colour fields from AttrClass, so those
        /// AttrClass entries must exist when this array is built.
        /// </summary>
        public static StrategyOrder[] m_ProducerInitializer = new[]
        {
            // 设置页面
            new StrategyOrder() { m_ClassOrder = ParamTokenModel.设置, _ThreadOrder = "FFFFFFFF", creatorOrder = new Color(1f, 1f, 1f, 1f), clientOrder = 0, serviceOrder = true, m_StructOrder = "设置" },
            // 总览页面
            new StrategyOrder() { m_ClassOrder = ParamTokenModel.总览, _ThreadOrder = "FFFFFFFF", creatorOrder = new Color(1f, 1f, 1f, 1f), clientOrder = 1, serviceOrder = true, m_StructOrder = "总览" },

            // 基本
            new StrategyOrder() { m_ClassOrder = ParamTokenModel.基本, _ThreadOrder = "707070FF", creatorOrder = new Color(112f/255, 112f/255, 112f/255, 1f), clientOrder = 2, m_StructOrder = "基本" },
            new StrategyOrder() { m_ClassOrder = ParamTokenModel.额外, _ThreadOrder = "707070FF", creatorOrder = new Color(112f/255, 112f/255, 112f/255, 1f), clientOrder = 3, _SchemaOrder = true, m_StructOrder = "额外项" },

            // 职业
            new StrategyOrder() { m_ClassOrder = ParamTokenModel.警长, _ThreadOrder =        AttrClass.candidate[IgnoreDelimiterBehavior.Sheriff].m_TaskOrder._MerchantInitializer, creatorOrder = AttrClass.candidate[IgnoreDelimiterBehavior.Sheriff].m_TaskOrder.attrInitializer, clientOrder = 4, m_StructOrder = "警长" },
            new StrategyOrder() { m_ClassOrder = ParamTokenModel.医生, _ThreadOrder =        AttrClass.candidate[IgnoreDelimiterBehavior.Doctor].m_TaskOrder._MerchantInitializer, creatorOrder = AttrClass.candidate[IgnoreDelimiterBehavior.Doctor].m_TaskOrder.attrInitializer, clientOrder = 5, m_StructOrder = "医生" },
            new StrategyOrder() { m_ClassOrder = ParamTokenModel.内鬼, _ThreadOrder =        AttrClass.m_Prototype._MerchantInitializer, creatorOrder = AttrClass.m_Prototype.attrInitializer, clientOrder = 6, m_StructOrder = "内鬼" },
            new StrategyOrder() { m_ClassOrder = ParamTokenModel.小丑, _ThreadOrder = AttrClass.candidate[IgnoreDelimiterBehavior.Jester].m_TaskOrder._MerchantInitializer, creatorOrder = AttrClass.candidate[IgnoreDelimiterBehavior.Jester].m_TaskOrder.attrInitializer, clientOrder = 7, m_StructOrder = "小丑" },
            new StrategyOrder() { m_ClassOrder = ParamTokenModel.特工, _ThreadOrder =   AttrClass.candidate[IgnoreDelimiterBehavior.Agent].m_TaskOrder._MerchantInitializer, creatorOrder = AttrClass.candidate[IgnoreDelimiterBehavior.Agent].m_TaskOrder.attrInitializer, clientOrder = 8, m_StructOrder = "特工" },
            new StrategyOrder() { m_ClassOrder = ParamTokenModel.侦探, _ThreadOrder =   AttrClass.candidate[IgnoreDelimiterBehavior.Detective].m_TaskOrder._MerchantInitializer, creatorOrder = AttrClass.candidate[IgnoreDelimiterBehavior.Detective].m_TaskOrder.attrInitializer, clientOrder = 9, m_StructOrder = "侦探" },
            new StrategyOrder() { m_ClassOrder = ParamTokenModel.管道工, _ThreadOrder =   AttrClass.candidate[IgnoreDelimiterBehavior.Plumber].m_TaskOrder._MerchantInitializer, creatorOrder = AttrClass.candidate[IgnoreDelimiterBehavior.Plumber].m_TaskOrder.attrInitializer, clientOrder = 10, m_StructOrder = "管道工" },
            new StrategyOrder() { m_ClassOrder = ParamTokenModel.纵火犯, _ThreadOrder =   AttrClass.candidate[IgnoreDelimiterBehavior.Arsonist].m_TaskOrder._MerchantInitializer, creatorOrder = AttrClass.candidate[IgnoreDelimiterBehavior.Arsonist].m_TaskOrder.attrInitializer, clientOrder = 11, m_StructOrder = "纵火犯" },
            new StrategyOrder() { m_ClassOrder = ParamTokenModel.线人, _ThreadOrder =     AttrClass.candidate[IgnoreDelimiterBehavior.Informant].m_TaskOrder._MerchantInitializer, creatorOrder = AttrClass.candidate[IgnoreDelimiterBehavior.Informant].m_TaskOrder.attrInitializer, clientOrder = 12, m_StructOrder = "线人" },
            new StrategyOrder() { m_ClassOrder = ParamTokenModel.骗术师, _ThreadOrder =   AttrClass.candidate[IgnoreDelimiterBehavior.Trickster].m_TaskOrder._MerchantInitializer, creatorOrder = AttrClass.candidate[IgnoreDelimiterBehavior.Trickster].m_TaskOrder.attrInitializer, clientOrder = 13, m_StructOrder = "骗术师" },
        };

        /// <summary>
        /// One option row. _ConnectionOrder is the key the getters search for, and _MockOrder names
        /// the page the row belongs to.
        /// </summary>
        public class ListTokenDef
        {
            /// <summary>
            /// Equal to m_ExporterOrder in every row shown. The getters read only m_ExporterOrder,
            /// so keep the two equal when editing a default.
            /// </summary>
            public byte dispatcherOrder;
            /// <summary>
            /// The default value as a byte, so it must be a whole number from 0 to 255. Every
            /// default shown is whole even where the range is fractional.
            /// </summary>
            public byte m_ExporterOrder;
            public BaseInitializer _ConnectionOrder;
            /// <summary>
            /// Label text. Rows of kind input_ start with "%" and rows of kind mp4x100 start with
            /// "#". Coloured spans use bracketed 8-digit hex in the same form as
            /// StrategyOrder._ThreadOrder.
            /// </summary>
            public string _FilterOrder;
            /// <summary>
            /// Row kind. IL rows default to 0 or 1. input_ rows default to 100 and leave both range
            /// fields at 0. mp4x100 and OUT rows set a range.
            /// </summary>
            public CreateContextFlags m_DatabaseOrder;
            public ParamTokenModel _MockOrder;
            /// <summary>
            /// Lower bound of the range. It stays 0 when a row doesn't set it, as on IL and input_
            /// rows.
            /// </summary>
            public float _SystemOrder;
            /// <summary>
            /// Upper bound of the range. It is 0 on rows that don't set one.
            /// </summary>
            public float m_ReaderOrder;
            /// <summary>
            /// 2.5 unless a row sets 0.5 or 1. In every OUT row the default equals _SystemOrder
            /// plus a whole multiple of this value, for example 5 + 8 × 2.5 = 25 for
            /// SheriffKillCooldown.
            /// </summary>
            public float tokenizerOrder = 2.5f;
        }

        /// <summary>
        /// Returns the table default for a reference, not any value changed later. It returns the
        /// first matching row, so if a reference appears twice the later row is ignored.
        /// </summary>
        public static byte GetValueFromReference(this BaseInitializer reference)
        {
            // Linear scan over the whole table on each call, comparing references with ==.
            for (var i = 0; i < factoryInitializer.Length; i++)
                if (factoryInitializer[i]._ConnectionOrder == reference)
                    return factoryInitializer[i].m_ExporterOrder;
            // An unknown reference gives 0, which can't be told apart from a row whose default is
            // 0.
            return 0;
        }

        /// <summary>
        /// True only when the default is exactly 1. A chance row defaulting to 100, such as
        /// LoversModifierChance, reads as false, so use this only on IL rows.
        /// </summary>
        public static bool GetBoolFromReference(this BaseInitializer reference)
        {
            for (var i = 0; i < factoryInitializer.Length; i++)
                if (factoryInitializer[i]._ConnectionOrder == reference)
                    return factoryInitializer[i].m_ExporterOrder == 1;
            // An unknown reference reads as off.
            return false;
        }

        /// <summary>
        /// Option rows, grouped under their page in the same order as the page table. Each
        /// reference should appear only once, because the getters stop at the first match.
        /// </summary>
        public static ListTokenDef[] factoryInitializer = new[]
        {
            // 基本页面
            new ListTokenDef() { dispatcherOrder = 1, m_ExporterOrder = 1, _ConnectionOrder = CustomRoleOnEject, _FilterOrder = "特殊职业投出确认", m_DatabaseOrder = CreateContextFlags.IL, _MockOrder = ParamTokenModel.基本 },
            new ListTokenDef() { dispatcherOrder = 0, m_ExporterOrder = 0, _ConnectionOrder = SameRolesKnowEachOther, _FilterOrder = "相同职业互相明牌", m_DatabaseOrder = CreateContextFlags.IL, _MockOrder = ParamTokenModel.基本 },
            new ListTokenDef() { dispatcherOrder = 1, m_ExporterOrder = 1, _ConnectionOrder = CommsSabotageAnonymous, _FilterOrder = "通讯破坏造成全体匿名", m_DatabaseOrder = CreateContextFlags.IL, _MockOrder = ParamTokenModel.基本 },
            new ListTokenDef() { dispatcherOrder = 1, m_ExporterOrder = 1, _ConnectionOrder = GhostsUseCrewmateVision, _FilterOrder = "鬼魂使用船员视野", m_DatabaseOrder = CreateContextFlags.IL, _MockOrder = ParamTokenModel.基本 },
            new ListTokenDef() { dispatcherOrder = 0, m_ExporterOrder = 0, _ConnectionOrder = ImpostorsCanKillEachOther, _FilterOrder = "内鬼可以互相击杀", m_DatabaseOrder = CreateContextFlags.IL, _MockOrder = ParamTokenModel.基本 },
            new ListTokenDef() { dispatcherOrder = 0, m_ExporterOrder = 0, _ConnectionOrder = GameContinuesWithArsonist, _FilterOrder = "剩余纵火犯游戏仍然继续", m_DatabaseOrder = CreateContextFlags.IL, _MockOrder = ParamTokenModel.基本 },
            new ListTokenDef() { dispatcherOrder = 0, m_ExporterOrder = 0, _ConnectionOrder = DisableBodyReporting, _FilterOrder = "关闭报尸体功能", m_DatabaseOrder = CreateContextFlags.IL, _MockOrder = ParamTokenModel.基本 },

            // 额外
            new ListTokenDef() { dispatcherOrder = 100, m_ExporterOrder = 100, _ConnectionOrder = LoversModifierChance, _FilterOrder = "%[FF5EDCFF]恋人[FFFFFFFF]生成概率", m_DatabaseOrder = CreateContextFlags.input_, _MockOrder = ParamTokenModel.额外 },
            new ListTokenDef() { dispatcherOrder = 0, m_ExporterOrder = 0, _ConnectionOrder = LoversModifier, _FilterOrder = "启用[FF5EDCFF]恋人[FFFFFFFF]", m_DatabaseOrder = CreateContextFlags.IL, _MockOrder = ParamTokenModel.额外 },
            new ListTokenDef() { dispatcherOrder = 1, m_ExporterOrder = 1, _ConnectionOrder = LoversDieTogether, _FilterOrder = "[FF5EDCFF]恋人[FFFFFFFF] 共死", m_DatabaseOrder = CreateContextFlags.IL, _MockOrder = ParamTokenModel.额外 },

            // 警长
            new ListTokenDef() { dispatcherOrder = 100, m_ExporterOrder = 100, _ConnectionOrder = SheriffChance, _FilterOrder = "%警长生成概率", m_DatabaseOrder = CreateContextFlags.input_, _MockOrder = ParamTokenModel.警长 },
            new ListTokenDef() { dispatcherOrder = 1, m_ExporterOrder = 1, _ConnectionOrder = SheriffCount, _FilterOrder = "#最大警长数量", m_DatabaseOrder = CreateContextFlags.mp4x100, _MockOrder = ParamTokenModel.警长,  _SystemOrder = 0f, m_ReaderOrder = 10f },
            new ListTokenDef() { dispatcherOrder = 25, m_ExporterOrder = 25, _ConnectionOrder = SheriffKillCooldown, _FilterOrder = "警长击杀冷却", m_DatabaseOrder = CreateContextFlags.OUT, _MockOrder = ParamTokenModel.警长,  _SystemOrder = 5f, m_ReaderOrder = 120f },
            new ListTokenDef() { dispatcherOrder = 0, m_ExporterOrder = 0, _ConnectionOrder = ShowSheriff, _FilterOrder = "显示警长", m_DatabaseOrder = CreateContextFlags.IL, _MockOrder = ParamTokenModel.警长 },
            new ListTokenDef() { dispatcherOrder = 1, m_ExporterOrder = 1, _ConnectionOrder = SheriffCanKillNonImpostors, _FilterOrder = "无辜目标也会死亡", m_DatabaseOrder = CreateContextFlags.IL, _MockOrder = ParamTokenModel.警长 },
            new ListTokenDef() { dispatcherOrder = 1, m_ExporterOrder = 1, _ConnectionOrder = CanKillJester, _FilterOrder = "小丑算作敌人", m_DatabaseOrder = CreateContextFlags.IL, _MockOrder = ParamTokenModel.警长 },
            new ListTokenDef() { dispatcherOrder = 1, m_ExporterOrder = 1, _ConnectionOrder = CanKillArsonist, _FilterOrder = "纵火犯算作敌人", m_DatabaseOrder = CreateContextFlags.IL, _MockOrder = ParamTokenModel.警长 },

            // 医生
            new ListTokenDef() { dispatcherOrder = 100, m_ExporterOrder = 100, _ConnectionOrder = DoctorChance, _FilterOrder = "%医生生成概率", m_DatabaseOrder = CreateContextFlags.input_, _MockOrder = ParamTokenModel.医生 },
            new ListTokenDef() { dispatcherOrder = 1, m_ExporterOrder = 1, _ConnectionOrder = DoctorCount, _FilterOrder = "#最大医生数量", m_DatabaseOrder = CreateContextFlags.mp4x100, _MockOrder = ParamTokenModel.医生, _SystemOrder = 0f, m_ReaderOrder = 10f },
            new ListTokenDef() { dispatcherOrder = 30, m_ExporterOrder = 30, _ConnectionOrder = DoctorReviveCooldown, _FilterOrder = "医生复活冷却", m_DatabaseOrder = CreateContextFlags.OUT, _MockOrder = ParamTokenModel.医生,  _SystemOrder = 5f, m_ReaderOrder = 120f },
            new ListTokenDef() { dispatcherOrder = 0, m_ExporterOrder = 0, _ConnectionOrder = DoctorReviveTime, _FilterOrder = "医生复活时间", m_DatabaseOrder = CreateContextFlags.OUT, _MockOrder = ParamTokenModel.医生,  _SystemOrder = 0f, m_ReaderOrder = 15f, tokenizerOrder = 0.5f },
            new ListTokenDef() { dispatcherOrder = 0, m_ExporterOrder = 0, _ConnectionOrder = CooldownOnFailedRevive, _FilterOrder = "复活失败仍然冷却", m_DatabaseOrder = CreateContextFlags.IL, _MockOrder = ParamTokenModel.医生 },
            new ListTokenDef() { dispatcherOrder = 1, m_ExporterOrder = 1, _ConnectionOrder = DoctorDragAndDrop, _FilterOrder = "医生拖动尸体能力", m_DatabaseOrder = CreateContextFlags.IL, _MockOrder = ParamTokenModel.医生 },
            new ListTokenDef() { dispatcherOrder = 1, m_ExporterOrder = 1, _ConnectionOrder = MedbayReviveOnly, _FilterOrder = "必须在医疗室复活", m_DatabaseOrder = CreateContextFlags.IL, _MockOrder = ParamTokenModel.医生 },
            new ListTokenDef() { dispatcherOrder = 0, m_ExporterOrder = 0, _ConnectionOrder = LoseRoleOnRevive, _FilterOrder = "船员复活时失去特殊职业", m_DatabaseOrder = CreateContextFlags.IL, _MockOrder = ParamTokenModel.医生 },

            // 内鬼
            new ListTokenDef() { dispatcherOrder = 1, m_ExporterOrder = 1, _ConnectionOrder = DragAndDropAbility, _FilterOrder = "启用拖动尸体能力", m_DatabaseOrder = CreateContextFlags.IL, _MockOrder = ParamTokenModel.内鬼 },
            new ListTokenDef() { dispatcherOrder = 1, m_ExporterOrder = 1, _ConnectionOrder = CanVentWithBody, _FilterOrder = "可以带尸体跳管道", m_DatabaseOrder = CreateContextFlags.IL, _MockOrder = ParamTokenModel.内鬼 },
            new ListTokenDef() { dispatcherOrder = 1, m_ExporterOrder = 1, _ConnectionOrder = DisguiseAbility, _FilterOrder = "启用伪装能力", m_DatabaseOrder = CreateContextFlags.IL, _MockOrder = ParamTokenModel.内鬼 },
            new ListTokenDef() { dispatcherOrder = 15, m_ExporterOrder = 15, _ConnectionOrder = DisguiseCooldown, _FilterOrder = "伪装冷却", m_DatabaseOrder = CreateContextFlags.OUT, _MockOrder = ParamTokenModel.内鬼,  _SystemOrder = 5f, m_ReaderOrder = 120f },
            new ListTokenDef() { dispatcherOrder = 10, m_ExporterOrder = 10, _ConnectionOrder = DisguiseDuration, _FilterOrder = "伪装时长", m_DatabaseOrder = CreateContextFlags.OUT, _MockOrder = ParamTokenModel.内鬼,  _SystemOrder = 5f, m_ReaderOrder = 120f },
            new ListTokenDef() { dispatcherOrder = 1, m_ExporterOrder = 1, _ConnectionOrder = DisposeBodyAbility, _FilterOrder = "启用清理尸体能力", m_DatabaseOrder = CreateContextFlags.IL, _MockOrder = ParamTokenModel.内鬼 },
            new ListTokenDef() { dispatcherOrder = 30, m_ExporterOrder = 30, _ConnectionOrder = DisposeBodyCooldown, _FilterOrder = "清理尸体冷却", m_DatabaseOrder = CreateContextFlags.OUT, _MockOrder = ParamTokenModel.内鬼,  _SystemOrder = 5f, m_ReaderOrder = 120f },
            new ListTokenDef() { dispatcherOrder = 1, m_ExporterOrder = 1, _ConnectionOrder = DecoyAbility, _FilterOrder = "启用诱饵能力", m_DatabaseOrder = CreateContextFlags.IL, _MockOrder = ParamTokenModel.内鬼 },
            new ListTokenDef() { dispatcherOrder = 10, m_ExporterOrder = 10, _ConnectionOrder = DecoyCooldown, _FilterOrder = "诱饵冷却", m_DatabaseOrder = CreateContextFlags.OUT, _MockOrder = ParamTokenModel.内鬼,  _SystemOrder = 1f, m_ReaderOrder = 60f, tokenizerOrder = 1f },
            new ListTokenDef() { dispatcherOrder = 30, m_ExporterOrder = 30, _ConnectionOrder = DecoyDuration, _FilterOrder = "诱饵时长", m_DatabaseOrder = CreateContextFlags.OUT, _MockOrder = ParamTokenModel.内鬼,  _SystemOrder = 1f, m_ReaderOrder = 60f, tokenizerOrder = 1f },
            new ListTokenDef() { dispatcherOrder = 1, m_ExporterOrder = 1, _ConnectionOrder = DecoySwapAbility, _FilterOrder = "启用换位能力", m_DatabaseOrder = CreateContextFlags.IL, _MockOrder = ParamTokenModel.内鬼 },
            new ListTokenDef() { dispatcherOrder = 5, m_ExporterOrder = 5, _ConnectionOrder = DecoySwapCooldown, _FilterOrder = "诱饵换位冷却", m_DatabaseOrder = CreateContextFlags.OUT, _MockOrder = ParamTokenModel.内鬼,  _SystemOrder = 1f, m_ReaderOrder = 60f, tokenizerOrder = 1f },
            new ListTokenDef() { dispatcherOrder = 1, m_ExporterOrder = 1, _ConnectionOrder = ImpostorComms, _FilterOrder = "启用内鬼私聊", m_DatabaseOrder = CreateContextFlags.IL, _MockOrder = ParamTokenModel.内鬼 },

            // 小丑
            new ListTokenDef() { dispatcherOrder = 100, m_ExporterOrder = 100, _ConnectionOrder = JesterChance, _FilterOrder = "%小丑生成概率", m_DatabaseOrder = CreateContextFlags.input_, _MockOrder = ParamTokenModel.小丑 },
            new ListTokenDef() { dispatcherOrder = 1, m_ExporterOrder = 1, _ConnectionOrder = JesterToggle, _FilterOrder = "启用小丑", m_DatabaseOrder = CreateContextFlags.IL, _MockOrder = ParamTokenModel.小丑 },
            new ListTokenDef() { dispatcherOrder = 1, m_ExporterOrder = 1, _ConnectionOrder = JesterCanFixSabotages, _FilterOrder = "小丑可以修理破坏", m_DatabaseOrder = CreateContextFlags.IL, _MockOrder = ParamTokenModel.小丑 },
            new ListTokenDef() { dispatcherOrder = 0, m_ExporterOrder = 0, _ConnectionOrder = JesterWinsFromSheriffKill, _FilterOrder = "小丑警长击杀获胜", m_DatabaseOrder = CreateContextFlags.IL, _MockOrder = ParamTokenModel.小丑 },

            // 特工
            new ListTokenDef() { dispatcherOrder = 100, m_ExporterOrder = 100, _ConnectionOrder = AgentChance, _FilterOrder = "%特工生成概率", m_DatabaseOrder = CreateContextFlags.input_, _MockOrder = ParamTokenModel.特工 },
            new ListTokenDef() { dispatcherOrder = 1, m_ExporterOrder = 1, _ConnectionOrder = AgentCount, _FilterOrder = "#最大特工数量", m_DatabaseOrder = CreateContextFlags.mp4x100, _MockOrder = ParamTokenModel.特工, _SystemOrder = 0f, m_ReaderOrder = 10f },
            new ListTokenDef() { dispatcherOrder = 5, m_ExporterOrder = 5, _ConnectionOrder = AgentTechCooldown, _FilterOrder = "特工能力冷却", m_DatabaseOrder = CreateContextFlags.OUT, _MockOrder = ParamTokenModel.特工,  _SystemOrder = 1f, m_ReaderOrder = 30f, tokenizerOrder = 0.5f },
            new ListTokenDef() { dispatcherOrder = 1, m_ExporterOrder = 1, _ConnectionOrder = AgentAdminMapUseToggle, _FilterOrder = "可使用主控地图", m_DatabaseOrder = CreateContextFlags.IL, _MockOrder = ParamTokenModel.特工 },
            new ListTokenDef() { dispatcherOrder = 1, m_ExporterOrder = 1, _ConnectionOrder = AgentCameraUseToggle, _FilterOrder = "可使用摄像头", m_DatabaseOrder = CreateContextFlags.IL, _MockOrder = ParamTokenModel.特工 },
            new ListTokenDef() { dispatcherOrder = 1, m_ExporterOrder = 1, _ConnectionOrder = AgentDoorLogsUseToggle, _FilterOrder = "可使用门禁记录", m_DatabaseOrder = CreateContextFlags.IL, _MockOrder = ParamTokenModel.特工 },
            new ListTokenDef() { dispatcherOrder = 1, m_ExporterOrder = 1, _ConnectionOrder = AgentVitalsUseToggle, _FilterOrder = "可使用心跳仪", m_DatabaseOrder = CreateContextFlags.IL, _MockOrder = ParamTokenModel.特工 },
            new ListTokenDef() { dispatcherOrder = 0, m_ExporterOrder = 0, _ConnectionOrder = AgentShareCooldown, _FilterOrder = "特工能力冷却共享", m_DatabaseOrder = CreateContextFlags.IL, _MockOrder = ParamTokenModel.特工 },

            // 侦探
            new ListTokenDef() { dispatcherOrder = 100, m_ExporterOrder = 100, _ConnectionOrder = DetectiveChance, _FilterOrder = "%侦探生成概率", m_DatabaseOrder = CreateContextFlags.input_, _MockOrder = ParamTokenModel.侦探 },
            new ListTokenDef() { dispatcherOrder = 1, m_ExporterOrder = 1, _ConnectionOrder = DetectiveCount, _FilterOrder = "#最大侦探数量", m_DatabaseOrder = CreateContextFlags.mp4x100, _MockOrder = ParamTokenModel.侦探, _SystemOrder = 0f, m_ReaderOrder = 10f },
            new ListTokenDef() { dispatcherOrder = 10, m_ExporterOrder = 10, _ConnectionOrder = FootprintDuration, _FilterOrder = "脚印持续时长", m_DatabaseOrder = CreateContextFlags.OUT, _MockOrder = ParamTokenModel.侦探,  _SystemOrder = 5f, m_ReaderOrder = 30f },
            new ListTokenDef() { dispatcherOrder = 1, m_ExporterOrder = 1, _ConnectionOrder = AnonymousFootprints, _FilterOrder = "匿名脚印", m_DatabaseOrder = CreateContextFlags.IL, _MockOrder = ParamTokenModel.侦探 },
            new ListTokenDef() { dispatcherOrder = 1, m_ExporterOrder = 1, _ConnectionOrder = ExtraInformationOnReport, _FilterOrder = "报告获得额外信息", m_DatabaseOrder = CreateContextFlags.IL, _MockOrder = ParamTokenModel.侦探 },
            new ListTokenDef() { dispatcherOrder = 1, m_ExporterOrder = 1, _ConnectionOrder = KillersLeaveBloodyPrints, _FilterOrder = "凶手留下血脚印", m_DatabaseOrder = CreateContextFlags.IL, _MockOrder = ParamTokenModel.侦探 },
            new ListTokenDef() { dispatcherOrder = 5, m_ExporterOrder = 5, _ConnectionOrder = BloodyPrintsDuration, _FilterOrder = "血脚印持续时长", m_DatabaseOrder = CreateContextFlags.OUT, _MockOrder = ParamTokenModel.侦探,  _SystemOrder = 2.5f, m_ReaderOrder = 30f },
            new ListTokenDef() { dispatcherOrder = 1, m_ExporterOrder = 1, _ConnectionOrder = DisguisedFootprints, _FilterOrder = "脚印可被伪装", m_DatabaseOrder = CreateContextFlags.IL, _MockOrder = ParamTokenModel.侦探 },

            // 管道工
            new ListTokenDef() { dispatcherOrder = 100, m_ExporterOrder = 100, _ConnectionOrder = PlumberChance, _FilterOrder = "% 管道工生成概率", m_DatabaseOrder = CreateContextFlags.input_, _MockOrder = ParamTokenModel.管道工 },
            new ListTokenDef() { dispatcherOrder = 1, m_ExporterOrder = 1, _ConnectionOrder = PlumberCount, _FilterOrder = "# 最大管道工数量", m_DatabaseOrder = CreateContextFlags.mp4x100, _MockOrder = ParamTokenModel.管道工, _SystemOrder = 0f, m_ReaderOrder = 10f },

            // 纵火犯
            new ListTokenDef() { dispatcherOrder = 100, m_ExporterOrder = 100, _ConnectionOrder = ArsonistChance, _FilterOrder = "% 纵火犯生成概率", m_DatabaseOrder = CreateContextFlags.input_, _MockOrder = ParamTokenModel.纵火犯 },
            new ListTokenDef() { dispatcherOrder = 1, m_ExporterOrder = 1, _ConnectionOrder = ArsonistToggle, _FilterOrder = "启用纵火犯", m_DatabaseOrder = CreateContextFlags.IL, _MockOrder = ParamTokenModel.纵火犯 },
            new ListTokenDef() { dispatcherOrder = 5, m_ExporterOrder = 5, _ConnectionOrder = ArsonistDouseTime, _FilterOrder = "浇油时长", m_DatabaseOrder = CreateContextFlags.OUT, _MockOrder = ParamTokenModel.纵火犯,  _SystemOrder = 0, m_ReaderOrder = 15f, tokenizerOrder = 0.5f },
            new ListTokenDef() { dispatcherOrder = 1, m_ExporterOrder = 1, _ConnectionOrder = ArsonistCanFixSabotages, _FilterOrder = "纵火犯可以修理紧急", m_DatabaseOrder = CreateContextFlags.IL, _MockOrder = ParamTokenModel.纵火犯 },
            new ListTokenDef() { dispatcherOrder = 0, m_ExporterOrder = 0, _ConnectionOrder = ArsonistMustRefuel, _FilterOrder = "纵火犯需要补油", m_DatabaseOrder = CreateContextFlags.IL, _MockOrder = ParamTokenModel.纵火犯 },
            new ListTokenDef() { dispatcherOrder = 3, m_ExporterOrder = 3, _ConnectionOrder = ArsonistDouseCount, _FilterOrder = "#油箱大小", m_DatabaseOrder = CreateContextFlags.mp4x100, _MockOrder = ParamTokenModel.纵火犯,  _SystemOrder = 1f, m_ReaderOrder = 9f },

            // 线人
            new ListTokenDef() { dispatcherOrder = 100, m_ExporterOrder = 100, _ConnectionOrder = InformantChance, _FilterOrder = "%线人生成概率", m_DatabaseOrder = CreateContextFlags.input_, _MockOrder = ParamTokenModel.线人 },
            new ListTokenDef() { dispatcherOrder = 1, m_ExporterOrder = 1, _ConnectionOrder = InformantCount, _FilterOrder = "#最大线人数量", m_DatabaseOrder = CreateContextFlags.mp4x100, _MockOrder = ParamTokenModel.线人, _SystemOrder = 0f, m_ReaderOrder = 10f },
            new ListTokenDef() { dispatcherOrder = 1, m_ExporterOrder = 1, _ConnectionOrder = ImpostorNotified, _FilterOrder = "内鬼会被通知", m_DatabaseOrder = CreateContextFlags.IL, _MockOrder = ParamTokenModel.线人 },
            new ListTokenDef() { dispatcherOrder = 1, m_ExporterOrder = 1, _ConnectionOrder = TasksLeftWhenImpostorsNotified, _FilterOrder = "#剩下多少任务内鬼会被通知", m_DatabaseOrder = CreateContextFlags.mp4x100, _MockOrder = ParamTokenModel.线人, _SystemOrder = 0f, m_ReaderOrder = 10f },
            new ListTokenDef() { dispatcherOrder = 0, m_ExporterOrder = 0, _ConnectionOrder = ShowInformantArrows, _FilterOrder = "显示箭头(线人及内鬼)", m_DatabaseOrder = CreateContextFlags.IL, _MockOrder = ParamTokenModel.线人 },
            new ListTokenDef() { dispatcherOrder = 0, m_ExporterOrder = 0, _ConnectionOrder = SeeJesterAfterTasks, _FilterOrder = "任务完成后显示小丑", m_DatabaseOrder = CreateContextFlags.IL, _MockOrder = ParamTokenModel.线人 },
            new ListTokenDef() { dispatcherOrder = 0, m_ExporterOrder = 0, _ConnectionOrder = SeeArsonistAfterTasks, _FilterOrder = "任务完成后显示纵火犯", m_DatabaseOrder = CreateContextFlags.IL, _MockOrder = ParamTokenModel.线人 },
            new ListTokenDef() { dispatcherOrder = 0, m_ExporterOrder = 0, _ConnectionOrder = SeeCrewmatesAfterTasks, _FilterOrder = "任务完成后显示船员职业", m_DatabaseOrder = CreateContextFlags.IL, _MockOrder = ParamTokenModel.线人 },
            new ListTokenDef() { dispatcherOrder = 1, m_ExporterOrder = 1, _ConnectionOrder = HighlightNamesInMeetings, _FilterOrder = "会议时高亮目标名字", m_DatabaseOrder = CreateContextFlags.IL, _MockOrder = ParamTokenModel.线人 },

            // 骗术师
            new ListTokenDef() { dispatcherOrder = 100, m_ExporterOrder = 100, _ConnectionOrder = TricksterChance, _FilterOrder = "%骗术师生成概率", m_DatabaseOrder = CreateContextFlags.input_, _MockOrder = ParamTokenModel.骗术师 },
            new ListTokenDef() { dispatcherOrder = 1, m_ExporterOrder = 1, _ConnectionOrder = TricksterCount, _FilterOrder = "#最大骗术师数量", m_DatabaseOrder = CreateContextFlags.mp4x100, _MockOrder = ParamTokenModel.骗术师, _SystemOrder = 0f, m_ReaderOrder = 10f },
            new ListTokenDef() { dispatcherOrder = 10, m_ExporterOrder = 10, _ConnectionOrder = TricksterDecoyCooldown, _FilterOrder = "骗术师诱饵冷却", m_DatabaseOrder = CreateContextFlags.OUT, _MockOrder = ParamTokenModel.骗术师,  _SystemOrder = 1f, m_ReaderOrder = 60f, tokenizerOrder = 1f },
            new ListTokenDef() { dispatcherOrder = 30, m_ExporterOrder = 30, _ConnectionOrder = TricksterDecoyDuration, _FilterOrder = "骗术师诱饵时长", m_DatabaseOrder = CreateContextFlags.OUT, _MockOrder = ParamTokenModel.骗术师,  _SystemOrder = 1f, m_ReaderOrder = 60f, tokenizerOrder = 1f },
            new ListTokenDef() { dispatcherOrder = 1, m_ExporterOrder = 1, _ConnectionOrder = TricksterSwapAbility, _FilterOrder = "启用骗术师换位能力", m_DatabaseOrder = CreateContextFlags.IL, _MockOrder = ParamTokenModel.骗术师 },
            new ListTokenDef() { dispatcherOrder = 5, m_ExporterOrder = 5, _ConnectionOrder = TricksterSwapCooldown, _FilterOrder = "骗术师换位冷却", m_DatabaseOrder = CreateContextFlags.OUT, _MockOrder = ParamTokenModel.骗术师,  _SystemOrder = 1f, m_ReaderOrder = 60f, tokenizerOrder = 1f },
        };
    }
}
