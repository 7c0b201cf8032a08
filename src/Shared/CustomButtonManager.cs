/*
 * Creates, lays out and drives the custom HUD buttons. CreateCustomButtons clears the previous set
 * and builds every button through the CreateCustomButton factory. The factory records each button
 * in m_AllButtons and, unless its group is Generic, in its buttonGroups list. Once per frame,
 * HudUpdate prunes destroyed buttons and calls UpdateButtons, which refreshes group slots and
 * hotkeys, updates each button and then fires buttons whose hotkey was pressed. Named static
 * fields keep typed references for callers such as CamerasButton.
 */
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
    public static class CustomButtonManager
    {
		// Note: Most are assigned in CreateCustomButtons().
		// In other words, most of the Button-Objects don't exist in-game until CreateCustomButtons() creates them.
        public static void SetAllAgentAbilitiesOnCooldown() {
	        // CamerasButton calls this when AgentShareCooldown is on, so using one agent tool
	        // starts the cooldown of all four.
	        if (m_AgentAdminButton != null) m_AgentAdminButton.StartCooldown();
	        if (m_AgentCamerasButton != null) m_AgentCamerasButton.StartCooldown();
	        if (m_AgentDoorLogsButton != null) m_AgentDoorLogsButton.StartCooldown();
	        if (agentVitalsButton != null) agentVitalsButton.StartCooldown();
        }

        /// <summary>
        /// Maps buttonType to its subclass, passes the shared constructor arguments through
        /// unchanged, then records group and order. The caller casts the result to the subclass it
        /// asked for, so the case chosen here must match that cast or the cast throws
        /// InvalidCastException.
        /// </summary>
        public static CustomButton CreateCustomButton(ButtonCategory category, HudManager hudManager, CustomOptionId cooldownReference, SpriteName spriteName,
            Vector2 positionOffset, ButtonType buttonType, ButtonGroup buttonGroup = ButtonGroup.Generic, int groupOrder = 0) {
	        CustomButton button = null;
	        switch (buttonType) {
		        case ButtonType.Disguise:
		            button = new DisguiseButton(category, hudManager, cooldownReference, spriteName, positionOffset); break;
		        case ButtonType.Unveil:
			        button = new UndisguiseButton(category, hudManager, cooldownReference, spriteName, positionOffset); break;
		        case ButtonType.DisposeBody:
			        button = new DisposeBodyButton(category, hudManager, cooldownReference, spriteName, positionOffset); break;
		        case ButtonType.DragBody:
			        button = new DragBodyButton(category, hudManager, cooldownReference, spriteName, positionOffset); break;
		        case ButtonType.DropBody:
			        button = new DropBodyButton(category, hudManager, cooldownReference, spriteName, positionOffset); break;
		        case ButtonType.RevivePlayer:
			        button = new ReviveButton(category, hudManager, cooldownReference, spriteName, positionOffset); break;
		        case ButtonType.SampleDna:
			        button = new SampleDnaButton(category, hudManager, cooldownReference, spriteName, positionOffset); break;
		        case ButtonType.AdminMap:
			        button = new AdminMapButton(category, hudManager, cooldownReference, spriteName, positionOffset); break;
		        case ButtonType.Cameras:
			        button = new CamerasButton(category, hudManager, cooldownReference, spriteName, positionOffset); break;
		        case ButtonType.DoorLogs:
			        button = new DoorLogsButton(category, hudManager, cooldownReference, spriteName, positionOffset); break;
		        case ButtonType.Vitals:
			        button = new VitalsButton(category, hudManager, cooldownReference, spriteName, positionOffset); break;
		        case ButtonType.Douse:
			        button = new DouseButton(category, hudManager, cooldownReference, spriteName, positionOffset); break;
                case ButtonType.Ignite:
                    button = new IgniteButton(category, hudManager, cooldownReference, spriteName, positionOffset); break;
                case ButtonType.PlaceDecoy:
                    button = new CreateDecoyButton(category, hudManager, cooldownReference, spriteName, positionOffset); break;
                case ButtonType.DestroyDecoy:
                    button = new DestroyDecoyButton(category, hudManager, cooldownReference, spriteName, positionOffset); break;
                case ButtonType.SwapDecoy:
                    button = new SwapDecoyButton(category, hudManager, cooldownReference, spriteName, positionOffset); break;
            }
	        // Every ButtonType needs a case above. Otherwise template stays null and
	        // this line throws.
	        button.m_ButtonGroup = buttonGroup;
	        button._GroupOrder = groupOrder;
	        // m_AllButtons keeps creation order, which is the order buttons are updated in. A
	        // group's list order likewise sets its slot order in SetButtonGroupPositions.
	        m_AllButtons.Add(button);
	        // Generic has no entry in buttonGroups, so it must be skipped. Any other group
	        // must be a key there, or the indexer throws.
	        if (button.m_ButtonGroup != ButtonGroup.Generic) {
		        buttonGroups[button.m_ButtonGroup].Add(button);
	        }
	        return button;
        }

        /// <summary>
        /// Destroys the GameObject behind each button's m_KillButton, then empties m_AllButtons and
        /// each group list in place. The dictionary keys stay, so CreateCustomButton can still
        /// index every non-Generic group afterwards. The named fields are not nulled here; they
        /// keep pointing at the old buttons until CreateCustomButtons reassigns them.
        /// </summary>
        public static void ClearButtons() {
	        if (m_AllButtons != null) {
		        for (int i = 0; i < m_AllButtons.Count; i++) {
			        if (m_AllButtons[i].m_KillButton != null) {
				        GameObject gameObject = m_AllButtons[i].m_KillButton.gameObject;
				        // gameObject != null uses Unity's overloaded comparison, so an object that
				        // is already destroyed is skipped.
				        if (gameObject != null) Object.Destroy(gameObject);
			        }
		        }
		        m_AllButtons.Clear();
		        List<ButtonGroup> keys = buttonGroups.Keys.ToList();
		        for (int i = 0; i < keys.Count; i++) {
			        List<CustomButton> list = new List<CustomButton>();
			        // TryGetValue replaces the fresh list with the stored one, so Clear empties
			        // the list that buttonGroups itself holds.
			        if (buttonGroups.TryGetValue(keys[i], out list)) {
				        list.Clear();
			        }
		        }
	        }
        }

        public static void HudUpdate() {
	        // Drops buttons whose Unity object has been destroyed before they are updated. The
	        // group lists in buttonGroups are not pruned here.
	        m_AllButtons.RemoveAll(item => item.m_KillButton == null);
	        UpdateButtons();
        }

		/// <summary>
		/// For each group, walks the buttons in list order and gives them consecutive slots. num
		/// counts the distinct enabled _GroupOrder values seen so far. Only the first enabled
		/// button with a given order advances it, so buttons sharing an order, such as drag and
		/// drop, compete for one slot. Slot order follows list position, not the _GroupOrder value.
		/// </summary>
		public static void SetButtonGroupPositions() {
			List<ButtonGroup> keys = buttonGroups.Keys.ToList();
			for (int i = 0; i < keys.Count; i++) {
				List<CustomButton> list = new List<CustomButton>();
				if (buttonGroups.TryGetValue(keys[i], out list)) {
					HashSet<int> hashSet = new HashSet<int>();
					int num = 0;
					for (int j = 0; j < list.Count; j++) {
						// The offset is taken from num before this button can advance it: column
						// num % 4, and row num / 4 with integer division. Example: num 5 gives (1,
						// 1), the second slot of the second row.
						list[j].buttonOffset = new Vector2(1f * (num % 4), num / 4 * 1f);
						if (!hashSet.Contains(list[j]._GroupOrder) && list[j].ButtonEnabled()) {
							num++;
							hashSet.Add(list[j]._GroupOrder);
						}
						// After any increment, num is the 1-based slot of the last enabled button,
						// so slots one to six get keys 1 to 4, then Z and X. A button that did not
						// advance num takes the key of the slot before it. At num 0 or above 6 the
						// hotkey is left unchanged.
						switch (num) {
							case 1:
								list[j].hotkey = KeyCode.Alpha1;
								list[j].hotkeyLabel.Text = "1";
								break;
							case 2:
								list[j].hotkey = KeyCode.Alpha2;
								list[j].hotkeyLabel.Text = "2";
								break;
							case 3:
								list[j].hotkey = KeyCode.Alpha3;
								list[j].hotkeyLabel.Text = "3";
								break;
							case 4:
								list[j].hotkey = KeyCode.Alpha4;
								list[j].hotkeyLabel.Text = "4";
								break;
							case 5:
								list[j].hotkey = KeyCode.Z;
								list[j].hotkeyLabel.Text = "Z";
								break;
							case 6:
								list[j].hotkey = KeyCode.X;
								list[j].hotkeyLabel.Text = "X";
								break;
						}
					}
				}
			}
		}

		/// <summary>
		/// The six keys polled each frame; they match the six hotkeys SetButtonGroupPositions hands
		/// out.
		/// </summary>
		static List<KeyCode> hotkeys = new List<KeyCode> { KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3, KeyCode.Alpha4, KeyCode.Z, KeyCode.X };

        /// <summary>
        /// Runs once per frame from HudUpdate. Layout and hotkeys are refreshed before each
        /// button's Update, and hotkey presses are handled last.
        /// </summary>
        private static void UpdateButtons() {
            // Retries every frame until m_PlayerSprite is set.
            if (_SampleButton != null && _SampleButton.m_PlayerSprite == null) _SampleButton.GetPlayerSpriteAndMaterial();
			SetButtonGroupPositions();
	        for (int i = 0; i < m_AllButtons.Count; i++) {
		        m_AllButtons[i].Update();
	        }
	        // Matching buttons are collected before any click runs, so a click that enables or
	        // disables another button does not change this frame's set. Each button has one
	        // hotkey, so it enters the list at most once. Every enabled button bound to a pressed
	        // key fires, including several that share a key.
	        List<CustomButton> list = new List<CustomButton>();
	        for (int i = 0; i < hotkeys.Count; i++) {
		        if (Input.GetKeyDown(hotkeys[i])) {
			        for (int j = 0; j < m_AllButtons.Count; j++) {
				        if (m_AllButtons[j].ButtonEnabled() && m_AllButtons[j].hotkey == hotkeys[i]) list.Add(m_AllButtons[j]);
			        }
		        }
	        }
	        for (int i = 0; i < list.Count; i++) {
		        list[i].OnClickAction();
	        }
        }

        /// <summary>
        /// Rebuilds the whole button set for hudManager. ClearButtons runs first, so calling this
        /// again replaces the previous buttons instead of adding duplicates to m_AllButtons and the
        /// group lists.
        /// </summary>
        public static void CreateCustomButtons(HudManager hudManager) {
	        ClearButtons();
	        SheriffKillState.CreateKillButtonSprite();
	        
	        // -----Generic-----
	        
	        // es. Kill-Button
	        impostorDragButton = (DragBodyButton) CreateCustomButton(
		        ButtonCategory.Impostors, hudManager,
		        CustomOptionId.ZeroCooldown,
		        SpriteName.Drag, new Vector2(0f, 0f), ButtonType.DragBody, ButtonGroup.Impostor);

	        // es. Report-Button
	        impostorDropButton = (DropBodyButton) CreateCustomButton(
		        ButtonCategory.Impostors, hudManager,
		        CustomOptionId.ZeroCooldown,
		        SpriteName.Drop, new Vector2(0f, 0f), ButtonType.DropBody, ButtonGroup.Impostor);
	        
	        // es. Remove-Vest-Button
	        _DoctorDragButton = (DragBodyButton) CreateCustomButton(
		        ButtonCategory.Doctors, hudManager,
		        CustomOptionId.ZeroCooldown,
		        SpriteName.DoctorDrag, new Vector2(0f, 0f), ButtonType.DragBody, ButtonGroup.Doctor, 1);
	        
	        // es. Give-Vest-Button
	        m_DoctorDropButton = (DropBodyButton) CreateCustomButton(
		        ButtonCategory.Doctors, hudManager,
		        CustomOptionId.ZeroCooldown,
		        SpriteName.DoctorDrop, new Vector2(0f, 0f), ButtonType.DropBody, ButtonGroup.Doctor, 1);
	        
	        // Uses groupOrder 1 in the Impostor group and is created after the drag/drop pair at
	        // 0. Its (1, 0) offset goes to the base constructor, while SetButtonGroupPositions
	        // separately sets buttonOffset from the slot count each frame.
	        disposeBodyButton = (DisposeBodyButton) CreateCustomButton(
		        ButtonCategory.Impostors, hudManager,
		        CustomOptionId.DisposeBodyCooldown,
		        SpriteName.Dispose, new Vector2(1f, 0f), ButtonType.DisposeBody, ButtonGroup.Impostor, 1);

	        // -----Role-Specific-----
	        
	        //Guesser-Button
	        reviveButton = (ReviveButton) CreateCustomButton(
		        ButtonCategory.Doctors, hudManager,
		        CustomOptionId.DoctorReviveCooldown,
		        SpriteName.Revive, Vector2.zero, ButtonType.RevivePlayer, ButtonGroup.Doctor);
	        
	        //Disguise-Button
	        disguiseButton = (DisguiseButton) CreateCustomButton(
		        ButtonCategory.Impostors, hudManager,
		        CustomOptionId.DisguiseCooldown,
		        SpriteName.Disguise, new Vector2(2f, 0f), ButtonType.Disguise, ButtonGroup.Impostor, 2);
	        
	        // Shares groupOrder 2 with disguise, so the pair counts as at most one slot. Its timer
	        // reference is DisguiseDuration rather than a cooldown option.
	        m_UnveilButton = (UndisguiseButton) CreateCustomButton(
		        ButtonCategory.Impostors, hudManager,
		        CustomOptionId.DisguiseDuration,
		        SpriteName.Unveil, new Vector2(2f, 0f), ButtonType.Unveil, ButtonGroup.Impostor, 2);

	        // Uses groupOrder 3. With drag or drop, dispose, and disguise or unveil all enabled,
	        // this button reaches num 4 and gets hotkey 4.
	        _SampleButton = (SampleDnaButton) CreateCustomButton(
		        ButtonCategory.Impostors, hudManager,
		        CustomOptionId.ZeroCooldown,
		        SpriteName.SampleDna, new Vector2(3f, 0f), ButtonType.SampleDna, ButtonGroup.Impostor, 3);

	        // Settings
	        m_AgentAdminButton = (AdminMapButton) CreateCustomButton(
		        ButtonCategory.Agents, hudManager,
		        CustomOptionId.AgentTechCooldown,
		        SpriteName.AgentRadar, new Vector2(0f, 0f), ButtonType.AdminMap, ButtonGroup.Agent);

	        // Filter
	        m_AgentCamerasButton = (CamerasButton) CreateCustomButton(
		        ButtonCategory.Agents, hudManager,
		        CustomOptionId.AgentTechCooldown,
		        SpriteName.AgentCams, new Vector2(0f, 0f), ButtonType.Cameras, ButtonGroup.Agent, 1);

	        // Presets
	        m_AgentDoorLogsButton = (DoorLogsButton) CreateCustomButton(
		        ButtonCategory.Agents, hudManager,
		        CustomOptionId.AgentTechCooldown,
		        SpriteName.AgentLogs, new Vector2(0f, 0f), ButtonType.DoorLogs, ButtonGroup.Agent, 2);

	        // Tasks
	        agentVitalsButton = (VitalsButton) CreateCustomButton(
		        ButtonCategory.Agents, hudManager,
		        CustomOptionId.AgentTechCooldown,
		        SpriteName.AgentVitals, new Vector2(0f, 0f), ButtonType.Vitals, ButtonGroup.Agent, 3);

	        // Parameters
	        _DouseButton = (DouseButton) CreateCustomButton(
		        ButtonCategory.Arsonists, hudManager,
		        CustomOptionId.ZeroCooldown,
		        SpriteName.Douse, new Vector2(0f, 0f), ButtonType.Douse, ButtonGroup.Arsonist);

	        // Interaction
	        m_IgniteButton = (IgniteButton) CreateCustomButton(
		        ButtonCategory.Arsonists, hudManager,
		        CustomOptionId.ZeroCooldown,
		        SpriteName.Ignite, new Vector2(0f, 0f), ButtonType.Ignite, ButtonGroup.Arsonist, 1);
	        
	        // The Impostor decoy buttons use groupOrder 4 and 5. With every earlier Impostor slot
	        // filled, this pair reaches num 5 (hotkey Z) and swap reaches num 6 (hotkey X).
	        _PlaceDecoyButton = (CreateDecoyButton) CreateCustomButton(
		        ButtonCategory.Impostors, hudManager,
		        CustomOptionId.DecoyCooldown, 
		        SpriteName.DecoyImpostor, new Vector2(0f, 0f), ButtonType.PlaceDecoy, ButtonGroup.Impostor, 4);
	        // Enabled only while a decoy exists. Its DecoyDuration reference is the timer whose
	        // onCooldownEnd callback, set in its Setup, removes the decoy.
	        _DestroyDecoyButton = (DestroyDecoyButton) CreateCustomButton(
		        ButtonCategory.Impostors, hudManager,
		        CustomOptionId.DecoyDuration,
		        SpriteName.DestroyDecoyImpostor, new Vector2(0f, 0f), ButtonType.DestroyDecoy, ButtonGroup.Impostor, 4);

	        // Both Trickster-group buttons here use groupOrder 0 and share the first slot.
	        tricksterPlaceDecoyButton = (CreateDecoyButton) CreateCustomButton(
		        ButtonCategory.Tricksters, hudManager,
		        CustomOptionId.TricksterDecoyCooldown,
		        SpriteName.DecoyTrickster, new Vector2(0f, 0f), ButtonType.PlaceDecoy, ButtonGroup.Trickster);
	        _TricksterDestroyDecoyButton = (DestroyDecoyButton) CreateCustomButton(
		        ButtonCategory.Tricksters, hudManager,
		        CustomOptionId.TricksterDecoyDuration,
		        SpriteName.DestroyDecoyTrickster, new Vector2(0f, 0f), ButtonType.DestroyDecoy, ButtonGroup.Trickster);

	        swapDecoyButton = (SwapDecoyButton) CreateCustomButton(
		        ButtonCategory.Impostors, hudManager,
		        CustomOptionId.DecoySwapCooldown,
		        SpriteName.SwapDecoyImpostor, new Vector2(0f, 0f), ButtonType.SwapDecoy, ButtonGroup.Impostor, 5);
	        // groupOrder 1 places this button after the groupOrder 0 pair in the Trickster group.
	        m_TricksterSwapDecoyButton = (SwapDecoyButton) CreateCustomButton(
		        ButtonCategory.Tricksters, hudManager,
		        CustomOptionId.TricksterSwapCooldown, 
		        SpriteName.SwapDecoyTrickster, new Vector2(0f, 0f), ButtonType.SwapDecoy, ButtonGroup.Trickster, 1);
        }

        /// <summary>
        /// Every button made by CreateCustomButton, Generic ones included, in creation order. The
        /// list drives Update, hotkey clicks and the destruction in ClearButtons.
        /// </summary>
        public static List<CustomButton> m_AllButtons = new List<CustomButton>();

        public static  DragBodyButton impostorDragButton = null;
		public static  DropBodyButton impostorDropButton = null;
        public static  ReviveButton reviveButton = null;
        public static  DisguiseButton disguiseButton = null;
        public static  UndisguiseButton m_UnveilButton = null;
        public static  SampleDnaButton _SampleButton = null;
        public static  DisposeBodyButton disposeBodyButton = null;

        public static  AdminMapButton m_AgentAdminButton = null;
        public static  CamerasButton m_AgentCamerasButton = null;
        public static  DoorLogsButton m_AgentDoorLogsButton = null;
        public static  VitalsButton agentVitalsButton = null;

        public static  DragBodyButton _DoctorDragButton = null;
        public static  DropBodyButton m_DoctorDropButton = null;
        public static  DouseButton _DouseButton = null;
        public static  IgniteButton m_IgniteButton = null;
        public static  CreateDecoyButton _PlaceDecoyButton = null;
        public static  DestroyDecoyButton _DestroyDecoyButton = null;
        public static  CreateDecoyButton tricksterPlaceDecoyButton = null;
        public static  DestroyDecoyButton _TricksterDestroyDecoyButton = null;
        public static  SwapDecoyButton swapDecoyButton = null;
        public static  SwapDecoyButton m_TricksterSwapDecoyButton = null;
		/// <summary>
		/// Fixed key set of the five non-Generic groups; ClearButtons empties the lists but keeps
		/// the keys. Each list holds its buttons in creation order, which SetButtonGroupPositions
		/// uses as slot order.
		/// </summary>
		public static Dictionary<ButtonGroup, List<CustomButton>> buttonGroups = new Dictionary<ButtonGroup, List<CustomButton>>() {
		{ ButtonGroup.Impostor, new List<CustomButton>() },
		{ ButtonGroup.Agent, new List<CustomButton>() },
		{ ButtonGroup.Doctor, new List<CustomButton>() },
		{ ButtonGroup.Arsonist, new List<CustomButton>() },
		{ ButtonGroup.Trickster, new List<CustomButton>() },
	};
    }
}
