using System.Collections.Generic;
using UnityEngine;
using TownOfImpostors.Properties;
using TownOfImpostors.Composer;
using TownOfImpostors.Classes;
using TownOfImpostors.Configurations;
using TownOfImpostors.Roles;
using TownOfImpostors.Serialization;
using TownOfImpostors.Tasks;
using TownOfImpostors.Writers;
using TownOfImpostors.Exporters;
using System.Linq;

namespace TownOfImpostors.Shared
{
    public static class ServerInitializer
    {
		// Note: Most are assigned in CreateCustomButtons().
		// In other words, most of the Button-Objects don't exist in-game until CreateCustomButtons() creates them.
        public static void SetAllAgentAbilitiesOnCooldown() {
	        if (m_RepositoryInitializer != null) m_RepositoryInitializer.StartCooldown();
	        if (m_ComparatorInitializer != null) m_ComparatorInitializer.StartCooldown();
	        if (m_RuleInitializer != null) m_RuleInitializer.StartCooldown();
	        if (itemInitializer != null) itemInitializer.StartCooldown();
        }

        public static PrinterPropertyWriter CreateCustomButton(CodeInitializer category, HudManager hudManager, BaseInitializer cooldownReference, Reponse spriteName,
            Vector2 positionOffset, CachedCredentialsType buttonType, SegmentOrientation buttonGroup = SegmentOrientation.Generic, int groupOrder = 0) {
	        PrinterPropertyWriter template = null;
	        switch (buttonType) {
		        case CachedCredentialsType.Generic:
		            template = new Container(category, hudManager, cooldownReference, spriteName, positionOffset); break;
		        case CachedCredentialsType.Status:
			        template = new StatusClass(category, hudManager, cooldownReference, spriteName, positionOffset); break;
		        case CachedCredentialsType.Primary:
			        template = new InitializerRegistrySerializer(category, hudManager, cooldownReference, spriteName, positionOffset); break;
		        case CachedCredentialsType.Input:
			        template = new CollectionParserProperty(category, hudManager, cooldownReference, spriteName, positionOffset); break;
		        case CachedCredentialsType.Client:
			        template = new RequestInitializer(category, hudManager, cooldownReference, spriteName, positionOffset); break;
		        case CachedCredentialsType.Controller:
			        template = new Wrapper(category, hudManager, cooldownReference, spriteName, positionOffset); break;
		        case CachedCredentialsType.InputHandler:
			        template = new InterceptorErrorComp(category, hudManager, cooldownReference, spriteName, positionOffset); break;
		        case CachedCredentialsType.Manager:
			        template = new ManagerClass(category, hudManager, cooldownReference, spriteName, positionOffset); break;
		        case CachedCredentialsType.Option:
			        template = new OrderRegistrySerializer(category, hudManager, cooldownReference, spriteName, positionOffset); break;
		        case CachedCredentialsType.Param:
			        template = new WriterParamRole(category, hudManager, cooldownReference, spriteName, positionOffset); break;
		        case CachedCredentialsType.Processor:
			        template = new ResolverOrderTask(category, hudManager, cooldownReference, spriteName, positionOffset); break;
		        case CachedCredentialsType.Request:
			        template = new Rules(category, hudManager, cooldownReference, spriteName, positionOffset); break;
                case CachedCredentialsType.Response:
                    template = new Error(category, hudManager, cooldownReference, spriteName, positionOffset); break;
                case CachedCredentialsType.Result:
                    template = new Method(category, hudManager, cooldownReference, spriteName, positionOffset); break;
                case CachedCredentialsType.Service:
                    template = new Policy(category, hudManager, cooldownReference, spriteName, positionOffset); break;
                case CachedCredentialsType.Session:
                    template = new Token(category, hudManager, cooldownReference, spriteName, positionOffset); break;
            }
	        // Every CachedCredentialsType needs a case above. Otherwise template stays null and
	        // this line throws.
	        template.m_PrototypeInitializer = buttonGroup;
	        template._TemplateInitializer = groupOrder;
	        // Within a group, the order of creation decides the order of the grid and hotkeys.
	        m_BroadcasterInitializer.Add(template);
	        // Generic has no entry in helperInitializer, so it must be skipped. Any other group
	        // must be a key there, or the indexer throws.
	        if (template.m_PrototypeInitializer != SegmentOrientation.Generic) {
		        helperInitializer[template.m_PrototypeInitializer].Add(template);
	        }
	        return template;
        }

        /// <summary>
        /// Does nothing when the master list is null.
        /// </summary>
        public static void ClearButtons() {
	        if (m_BroadcasterInitializer != null) {
		        for (int i = 0; i < m_BroadcasterInitializer.Count; i++) {
			        if (m_BroadcasterInitializer[i].m_ContextInitializer != null) {
				        GameObject gameObject = m_BroadcasterInitializer[i].m_ContextInitializer.gameObject;
				        if (gameObject != null) Object.Destroy(gameObject);
			        }
		        }
		        // The group lists are emptied in place rather than removed, so their keys remain
		        // for CreateCustomButton to index.
		        m_BroadcasterInitializer.Clear();
		        List<SegmentOrientation> keys = helperInitializer.Keys.ToList();
		        for (int i = 0; i < keys.Count; i++) {
			        List<PrinterPropertyWriter> list = new List<PrinterPropertyWriter>();
			        if (helperInitializer.TryGetValue(keys[i], out list)) {
				        list.Clear();
			        }
		        }
	        }
        }

        public static void HudUpdate() {
	        // Drops buttons whose Unity object has been destroyed before they are updated. The
	        // group lists in helperInitializer are not pruned here.
	        m_BroadcasterInitializer.RemoveAll(item => item.m_ContextInitializer == null);
	        UpdateButtons();
        }

		/// <summary>
		/// Runs every frame from UpdateButtons, so a button that turns on or off moves the other
		/// buttons of its group and changes their hotkeys. Numbering starts again in each group, so
		/// buttons in different groups can share a key.
		/// </summary>
		public static void SetButtonGroupPositions() {
			List<SegmentOrientation> keys = helperInitializer.Keys.ToList();
			for (int i = 0; i < keys.Count; i++) {
				List<PrinterPropertyWriter> list = new List<PrinterPropertyWriter>();
				if (helperInitializer.TryGetValue(keys[i], out list)) {
					HashSet<int> hashSet = new HashSet<int>();
					int num = 0;
					for (int j = 0; j < list.Count; j++) {
						// The cell comes from the counter before this button advances it. The
						// column is num % 4 and the row is num / 4 (integer division, then
						// scaled). For example, the fifth advancing button is placed with num 4 at
						// (0,1) and gets key Z.
						list[j].rulesInitializer = new Vector2(1f * (num % 4), num / 4 * 1f);
						// Only the first enabled button of each groupOrder advances the counter. A
						// later button with the same groupOrder, or a disabled one, keeps the
						// current count and takes that slot's key. With Kill disabled and Report
						// enabled, both sit at (0,0) and Report gets key 1.
						if (!hashSet.Contains(list[j]._TemplateInitializer) && list[j].ButtonEnabled()) {
							num++;
							hashSet.Add(list[j]._TemplateInitializer);
						}
						// While the count is 0, no key is set. Slots past six are not assigned a
						// key here.
						switch (num) {
							case 1:
								list[j].listenerInitializer = KeyCode.Alpha1;
								list[j].visitorInitializer.Text = "1";
								break;
							case 2:
								list[j].listenerInitializer = KeyCode.Alpha2;
								list[j].visitorInitializer.Text = "2";
								break;
							case 3:
								list[j].listenerInitializer = KeyCode.Alpha3;
								list[j].visitorInitializer.Text = "3";
								break;
							case 4:
								list[j].listenerInitializer = KeyCode.Alpha4;
								list[j].visitorInitializer.Text = "4";
								break;
							case 5:
								list[j].listenerInitializer = KeyCode.Z;
								list[j].visitorInitializer.Text = "Z";
								break;
							case 6:
								list[j].listenerInitializer = KeyCode.X;
								list[j].visitorInitializer.Text = "X";
								break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Must hold exactly the keys assigned in SetButtonGroupPositions, or those keys are never
		/// polled.
		/// </summary>
		static List<KeyCode> bridgeInitializer = new List<KeyCode> { KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3, KeyCode.Alpha4, KeyCode.Z, KeyCode.X };

        private static void UpdateButtons() {
            // Retries every frame until m_Serializer is set.
            if (_PoolInitializer != null && _PoolInitializer.m_Serializer == null) _PoolInitializer.GetPlayerSpriteAndMaterial();
			SetButtonGroupPositions();
	        for (int i = 0; i < m_BroadcasterInitializer.Count; i++) {
		        m_BroadcasterInitializer[i].Update();
	        }
	        // Matches are collected before any click runs, so OnClickAction executes only after
	        // the scan over the button list ends. One keypress fires every enabled button holding
	        // that key, across all groups.
	        List<PrinterPropertyWriter> list = new List<PrinterPropertyWriter>();
	        for (int i = 0; i < bridgeInitializer.Count; i++) {
		        if (Input.GetKeyDown(bridgeInitializer[i])) {
			        for (int j = 0; j < m_BroadcasterInitializer.Count; j++) {
				        if (m_BroadcasterInitializer[j].ButtonEnabled() && m_BroadcasterInitializer[j].listenerInitializer == bridgeInitializer[i]) list.Add(m_BroadcasterInitializer[j]);
			        }
		        }
	        }
	        for (int i = 0; i < list.Count; i++) {
		        list[i].OnClickAction();
	        }
        }

        /// <summary>
        /// Clearing first keeps repeated HUD setup from stacking duplicate buttons. Each static
        /// field below is overwritten with the new instance.
        /// </summary>
        public static void CreateCustomButtons(HudManager __instance) {
	        ClearButtons();
	        Proc.CreateKillButtonSprite();
	        
	        // -----Generic-----
	        
	        // es. Kill-Button
	        printerInitializer = (CollectionParserProperty) CreateCustomButton(
		        CodeInitializer.Secondary, __instance,
		        BaseInitializer.ZeroCooldown,
		        Reponse.Kill, new Vector2(0f, 0f), CachedCredentialsType.Input, SegmentOrientation.Paired);

	        // es. Report-Button
	        modelInitializer = (RequestInitializer) CreateCustomButton(
		        CodeInitializer.Secondary, __instance,
		        BaseInitializer.ZeroCooldown,
		        Reponse.Report, new Vector2(0f, 0f), CachedCredentialsType.Client, SegmentOrientation.Paired);
	        
	        // es. Remove-Vest-Button
	        _GetterInitializer = (CollectionParserProperty) CreateCustomButton(
		        CodeInitializer.Tertiary, __instance,
		        BaseInitializer.ZeroCooldown,
		        Reponse.RemoveVest, new Vector2(0f, 0f), CachedCredentialsType.Input, SegmentOrientation.Primary, 1);
	        
	        // es. Give-Vest-Button
	        m_AdvisorInitializer = (RequestInitializer) CreateCustomButton(
		        CodeInitializer.Tertiary, __instance,
		        BaseInitializer.ZeroCooldown,
		        Reponse.Vest, new Vector2(0f, 0f), CachedCredentialsType.Client, SegmentOrientation.Primary, 1);
	        
	        infoInitializer = (InitializerRegistrySerializer) CreateCustomButton(
		        CodeInitializer.Secondary, __instance,
		        BaseInitializer.DisposeBodyCooldown,
		        Reponse.Cleaner, new Vector2(1f, 0f), CachedCredentialsType.Primary, SegmentOrientation.Paired, 1);

	        // -----Role-Specific-----
	        
	        //Guesser-Button
	        tagInitializer = (Wrapper) CreateCustomButton(
		        CodeInitializer.Tertiary, __instance,
		        BaseInitializer.DoctorReviveCooldown,
		        Reponse.GuessRole, Vector2.zero, CachedCredentialsType.Controller, SegmentOrientation.Primary);
	        
	        //Disguise-Button
	        setterInitializer = (Container) CreateCustomButton(
		        CodeInitializer.Secondary, __instance,
		        BaseInitializer.DisguiseCooldown,
		        Reponse.Disgus, new Vector2(2f, 0f), CachedCredentialsType.Generic, SegmentOrientation.Paired, 2);
	        
	        // Shares groupOrder 2 with the Disguise button, so the two take one key.
	        m_WatcherInitializer = (StatusClass) CreateCustomButton(
		        CodeInitializer.Secondary, __instance,
		        BaseInitializer.DisguiseDuration,
		        Reponse.Duration, new Vector2(2f, 0f), CachedCredentialsType.Status, SegmentOrientation.Paired, 2);

	        _PoolInitializer = (InterceptorErrorComp) CreateCustomButton(
		        CodeInitializer.Secondary, __instance,
		        BaseInitializer.ZeroCooldown,
		        Reponse.PlayerSprite, new Vector2(3f, 0f), CachedCredentialsType.InputHandler, SegmentOrientation.Paired, 3);

	        // Settings
	        m_RepositoryInitializer = (ManagerClass) CreateCustomButton(
		        CodeInitializer.Menu, __instance,
		        BaseInitializer.AgentTechCooldown,
		        Reponse.Settings, new Vector2(0f, 0f), CachedCredentialsType.Manager, SegmentOrientation.TopSpecial);

	        // Filter
	        m_ComparatorInitializer = (OrderRegistrySerializer) CreateCustomButton(
		        CodeInitializer.Menu, __instance,
		        BaseInitializer.AgentTechCooldown,
		        Reponse.Filter, new Vector2(0f, 0f), CachedCredentialsType.Option, SegmentOrientation.TopSpecial, 1);

	        // Presets
	        m_RuleInitializer = (WriterParamRole) CreateCustomButton(
		        CodeInitializer.Menu, __instance,
		        BaseInitializer.AgentTechCooldown,
		        Reponse.Presets, new Vector2(0f, 0f), CachedCredentialsType.Param, SegmentOrientation.TopSpecial, 2);

	        // Tasks
	        itemInitializer = (ResolverOrderTask) CreateCustomButton(
		        CodeInitializer.Menu, __instance,
		        BaseInitializer.AgentTechCooldown,
		        Reponse.Tasks, new Vector2(0f, 0f), CachedCredentialsType.Processor, SegmentOrientation.TopSpecial, 3);

	        // Parameters
	        _ParamsInitializer = (Rules) CreateCustomButton(
		        CodeInitializer.ParametersMenu, __instance,
		        BaseInitializer.ZeroCooldown,
		        Reponse.Params, new Vector2(0f, 0f), CachedCredentialsType.Request, SegmentOrientation.BottomSpecial);

	        // Interaction
	        m_ImporterInitializer = (Error) CreateCustomButton(
		        CodeInitializer.ParametersMenu, __instance,
		        BaseInitializer.ZeroCooldown,
		        Reponse.Interactions, new Vector2(0f, 0f), CachedCredentialsType.Response, SegmentOrientation.BottomSpecial, 1);
	        
	        // Shares groupOrder 4 with the next button, which gives them one hotkey slot.
	        _AlgoInitializer = (Method) CreateCustomButton(
		        CodeInitializer.Secondary, __instance,
		        BaseInitializer.DecoyCooldown, 
		        Reponse.PolymorphCooldown, new Vector2(0f, 0f), CachedCredentialsType.Result, SegmentOrientation.Paired, 4);
	        _ResolverInitializer = (Policy) CreateCustomButton(
		        CodeInitializer.Secondary, __instance,
		        BaseInitializer.DecoyDuration,
		        Reponse.PolymorphTime, new Vector2(0f, 0f), CachedCredentialsType.Service, SegmentOrientation.Paired, 4);

	        // Both Tertiary buttons here use groupOrder 0 and share the first slot.
	        configurationInitializer = (Method) CreateCustomButton(
		        CodeInitializer.Trickster, __instance,
		        BaseInitializer.TricksterDecoyCooldown,
		        Reponse.PolymorphCooldownAlt, new Vector2(0f, 0f), CachedCredentialsType.Result, SegmentOrientation.Tertiary);
	        _DicInitializer = (Policy) CreateCustomButton(
		        CodeInitializer.Trickster, __instance,
		        BaseInitializer.TricksterDecoyDuration,
		        Reponse.PolymorphTimeAlt, new Vector2(0f, 0f), CachedCredentialsType.Service, SegmentOrientation.Tertiary);

	        issuerInitializer = (Token) CreateCustomButton(
		        CodeInitializer.Secondary, __instance,
		        BaseInitializer.DecoySwapCooldown,
		        Reponse.SwapCooldown, new Vector2(0f, 0f), CachedCredentialsType.Session, SegmentOrientation.Paired, 5);
	        // groupOrder 1 places this button after the groupOrder 0 pair in the Tertiary group.
	        m_FieldInitializer = (Token) CreateCustomButton(
		        CodeInitializer.Trickster, __instance,
		        BaseInitializer.TricksterSwapCooldown, 
		        Reponse.SwapCooldownAlt, new Vector2(0f, 0f), CachedCredentialsType.Session, SegmentOrientation.Tertiary, 1);
        }

        /// <summary>
        /// Every created button, whatever its group. HudUpdate and UpdateButtons drive only this
        /// list.
        /// </summary>
        public static List<PrinterPropertyWriter> m_BroadcasterInitializer = new List<PrinterPropertyWriter>();

        public static  CollectionParserProperty printerInitializer = null;
		public static  RequestInitializer modelInitializer = null;
        public static  Wrapper tagInitializer = null;
        public static  Container setterInitializer = null;
        public static  StatusClass m_WatcherInitializer = null;
        public static  InterceptorErrorComp _PoolInitializer = null;
        public static  InitializerRegistrySerializer infoInitializer = null;

        public static  ManagerClass m_RepositoryInitializer = null;
        public static  OrderRegistrySerializer m_ComparatorInitializer = null;
        public static  WriterParamRole m_RuleInitializer = null;
        public static  ResolverOrderTask itemInitializer = null;

        public static  CollectionParserProperty _GetterInitializer = null;
        public static  RequestInitializer m_AdvisorInitializer = null;
        public static  Rules _ParamsInitializer = null;
        public static  Error m_ImporterInitializer = null;
        public static  Method _AlgoInitializer = null;
        public static  Policy _ResolverInitializer = null;
        public static  Method configurationInitializer = null;
        public static  Policy _DicInitializer = null;
        public static  Token issuerInitializer = null;
        public static  Token m_FieldInitializer = null;
		/// <summary>
		/// Holds one list per screen group that gets laid out. Generic buttons are left out and
		/// keep their own offsets.
		/// </summary>
		public static Dictionary<SegmentOrientation, List<PrinterPropertyWriter>> helperInitializer = new Dictionary<SegmentOrientation, List<PrinterPropertyWriter>>() {
		{ SegmentOrientation.Paired, new List<PrinterPropertyWriter>() },
		{ SegmentOrientation.TopSpecial, new List<PrinterPropertyWriter>() },
		{ SegmentOrientation.Primary, new List<PrinterPropertyWriter>() },
		{ SegmentOrientation.BottomSpecial, new List<PrinterPropertyWriter>() },
		{ SegmentOrientation.Tertiary, new List<PrinterPropertyWriter>() },
	};
    }
}
