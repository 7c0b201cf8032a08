/*
 * A HUD button made by cloning the game's kill button, with a cooldown read from a custom option
 * and visibility chosen by role category. The constructor stores the settings, points m_OnClick at
 * the virtual OnClickAction and calls the virtual Setup, which clones the button and makes
 * m_OnClick its click listener. On each call outside meetings, Update lowers the cooldown by
 * Time.deltaTime, fades the button when CanUse fails, shows or hides it by ButtonEnabled, and
 * fires m_OnShown when it reappears. Subclasses override these virtual members and call the base
 * versions.
 */
using UnityEngine;
using UnityEngine.UI;

using TownOfImpostors.Classes;
using TownOfImpostors.Composer;
using TownOfImpostors.Exporters;
using TownOfImpostors.Models;
using TownOfImpostors.Shared;

namespace TownOfImpostors.Writers
{
    /// <summary>Class to create New Button</summary>
    public partial class CustomButton
    {
        /// <summary>Kill Button for Base Game</summary>
        public KillButtonManager m_KillButton;
        public HudManager hud;
        public SpriteName _SpriteName;
        public string _PredicateInitializer;
        public ButtonCategory buttonCategory;
        public ButtonGroup m_ButtonGroup;
        public Color _OriginalColor = new Color(255, 255, 255);
        public Color originalTimerColor = new Color(255, 255, 255);
        public bool _UseCustomColor = false;
        public Color customColor = new Color(255, 255, 255);
        public Vector2 buttonOffset = Vector2.zero;
        public Vector3 utilsInitializer = Vector2.zero;
        public CustomOptionId _CooldownOption = CustomOptionId.ZeroCooldown;
        /// <summary>
        /// Seconds left on the cooldown; IsOnCooldown counts only values above 0 as cooling down,
        /// so exactly 0 is ready.
        /// </summary>
        public float _CooldownTimer = 0f;
        public int _GroupOrder;
        /// <summary>
        /// Set once the timer has gone negative, so onCooldownEnd fires at most once per cooldown;
        /// cleared on every call where the timer is still counting.
        /// </summary>
        public bool _CooldownEnded = false;
        public bool _PlainTimerText = false;
        public bool IsOnCooldown() { return _CooldownTimer > 0; }
        /// <summary>
        /// Base use check: a living local player and no meeting or exile. The cooldown is not
        /// part of it; callers test RateSingleton separately.
        /// </summary>
        public virtual bool CanUse()
        {
            return PlayerControlExtensions.PlayerDataNotNull(PlayerControl.LocalPlayer) && !PlayerControlExtensions.IsDead(PlayerControl.LocalPlayer) &&
                (MeetingHud.Instance == null) && (ExileController.Instance == null);
        }
        public bool hideTimer = false;
        public System.Action m_OnClick = null;
        /// <summary>
        /// Set by ButtonEnabled when a meeting or exile hides the button; the base class never
        /// clears it, so subclasses such as CreateDecoyButton read and reset it in m_OnShown.
        /// </summary>
        public bool m_HiddenByMeeting = false;
        public Sprite _ButtonSprite = null;
        public TextRenderer hotkeyLabel = null;
        /// <summary>
        /// Called by Update when ButtonEnabled is true while the game object is still inactive,
        /// that is, when the button comes back into view.
        /// </summary>
        public System.Action m_OnShown = null;
        public System.Action onCooldownEnd = null;
        public KeyCode hotkey = KeyCode.Keypad0;

        /// <summary>
        /// m_OnClick must be set before Setup, because Setup adds it as the click listener; Setup
        /// is virtual, so a subclass override runs before that subclass's own constructor body.
        /// </summary>
        public CustomButton(ButtonCategory category, HudManager hudManager, CustomOptionId cooldownReference, SpriteName spriteName, Vector2 positionOffset)
        {
            this.buttonCategory = category;
            this.hud = hudManager;
            this._CooldownOption = cooldownReference;
            this._SpriteName = spriteName;
            this.buttonOffset = positionOffset;
            // The lambda calls the virtual OnClickAction, so a subclass override handles the
            // click.
            this.m_OnClick = () => OnClickAction();
            this.Setup();
        }

        public virtual void OnClickAction() { }
        public virtual bool ButtonEnabled() 
        {
            bool isAlive = PlayerControlExtensions.PlayerDataNotNull(PlayerControl.LocalPlayer) &&
               !PlayerControlExtensions.IsDead(PlayerControl.LocalPlayer);

            if (!isAlive) return false;

            if ((MeetingHud.Instance != null) || (ExileController.Instance != null))
            {
                this.m_HiddenByMeeting = true;
                return false;
            }
            else
            {
                bool isImpostor = PlayerControlExtensions.IsImpostor(PlayerControl.LocalPlayer),
                    isDoctor = RoleRegistry.IsDoctor(PlayerControl.LocalPlayer.PlayerId),
                    isAgent = RoleRegistry.IsAgent(PlayerControl.LocalPlayer.PlayerId),
                    isArsonist = RoleRegistry.IsArsonist(PlayerControl.LocalPlayer.PlayerId),
                    isTrickster = RoleRegistry.IsTrickster(PlayerControl.LocalPlayer.PlayerId);

                switch (buttonCategory)
                {
                    case ButtonCategory.Everyone:
                        return true;
                    case ButtonCategory.NonImpostors:
                        return ShownToNonImpostors();
                    case ButtonCategory.Impostors:
                        return ShownToImpostors();
                    case ButtonCategory.Doctors:
                        return isDoctor;
                    case ButtonCategory.Agents:
                        return isAgent;
                    case ButtonCategory.Arsonists:
                        return isArsonist;
                    case ButtonCategory.Tricksters:
                        return isTrickster;
                }
                return false;

                // NonImpostors shows for non-impostors and Impostors shows for impostors.
                bool ShownToNonImpostors() { return !isImpostor; }
                bool ShownToImpostors() { return isImpostor; }
                    
            }
        }
        /// <summary>
        /// The option value counts as seconds because Update subtracts Time.deltaTime; GetCooldown
        /// returns a byte, so the longest cooldown is 255. Example: an option value of 30 sets
        /// _CooldownTimer to 30.
        /// </summary>
        public void StartCooldown() => this._CooldownTimer = GetCooldown();
        public byte GetCooldown() => OptionTables.GetValueFromReference(this._CooldownOption);

        public virtual void Setup()
        {
            this.m_KillButton = Object.Instantiate(this.hud.KillButton, this.hud.transform);
            this._OriginalColor = this.m_KillButton.renderer.color;
            this.originalTimerColor = this.m_KillButton.TimerText.Color;
            this.m_KillButton.gameObject.SetActive(true);
            this.m_KillButton.renderer.enabled = true;
            this._ButtonSprite = CustomSprites._Sprites[this._SpriteName];
            this.m_KillButton.renderer.sprite = this._ButtonSprite;
            this.m_KillButton.TimerText.scale = 0.7f;
            this.m_KillButton.TimerText.transform.localPosition += new Vector3(0, -0.13f, 0); 
            // The hotkey label is a copy of the ping text with two components removed:
            // PingTracker, whose Update rewrites the text, and AspectPosition, which places the
            // object relative to the screen corner. This lets the label keep its own text and
            // local position.
            this.hotkeyLabel = Object.Instantiate(GameObject.Find("PingTracker").GetComponent<TextRenderer>(), m_KillButton.transform);
            Object.Destroy(hotkeyLabel.GetComponent<PingTracker>());
            Object.Destroy(hotkeyLabel.GetComponent<AspectPosition>());
            hotkeyLabel.transform.localScale = new Vector3(1f, 1f, 1f);
            hotkeyLabel.transform.localPosition = new Vector3(0.3f, 0.35f, 0);
            hotkeyLabel.Color = new Color(1f, 0.63f, 0f, 1f);
            hotkeyLabel.Text = "";
            PassiveButton passiveButton = m_KillButton.GetComponentInChildren<PassiveButton>();
            // A fresh event replaces the cloned one and drops the kill button's own listeners, so
            // a click runs only m_OnClick.
            passiveButton.OnClick = new Button.ButtonClickedEvent();
            passiveButton.OnClick.AddListener(m_OnClick);
        }

        public void Update()
        {
            this.m_KillButton.renderer.sprite = this._ButtonSprite;

            // Master Control
            if ((MeetingHud.Instance == null) && (ExileController.Instance == null)) //In Meeting or Vote = nothing | In Game =Normal
            {
                // The timer freezes during meetings and exiles. Traced from 0: the first call
                // lowers it to -deltaTime and clears _CooldownEnded, and the next call takes this
                // branch, so onCooldownEnd also fires once for a button never put on cooldown.
                if (this._CooldownTimer < 0f)
                {
                    this.m_KillButton.TimerText.Color = this.originalTimerColor;
                    // onCooldownEnd runs only while the button is enabled, but _CooldownEnded is
                    // set either way, so a button hidden at that moment skips the callback for
                    // this cooldown.
                    if (this.onCooldownEnd != null && !_CooldownEnded && this.ButtonEnabled()) this.onCooldownEnd();
                    this._CooldownEnded = true;
                }
                else
                {
                    this._CooldownTimer = this._CooldownTimer - Time.deltaTime;
                    _CooldownEnded = false;
                }
            }

            // Dim the button when it cannot be used
            if (this.CanUse())
            {
                if (this._UseCustomColor) this.m_KillButton.renderer.color = new Color(customColor.r, customColor.g, customColor.b, 1f);
                else this.m_KillButton.renderer.color = new Color(1f, 1f, 1f, 1f);
            } 
            else
            {
                if (this._UseCustomColor) this.m_KillButton.renderer.color = new Color(customColor.r, customColor.g, customColor.b, 0.3f);
                else this.m_KillButton.renderer.color = new Color(1f, 1f, 1f, 0.3f);
            }
            // Handle Button Timer and Action for being Active
            if (this.ButtonEnabled())
            {
                // Display the Button Sprite
                this.m_KillButton.renderer.material.SetFloat("_Desat", 0f);

                // Display the cooldown timer
                if (!this.hideTimer)
                {
                    // KillButtonManager.SetCoolDown divides the timer by the full cooldown and
                    // clamps the result to 0..1, so 12 seconds left of 30 gives 0.4; a full
                    // cooldown of 0 gives 0.
                    if (!this._PlainTimerText) this.m_KillButton.SetCoolDown(this._CooldownTimer, GetCooldown());
                    else this.m_KillButton.TimerText.Text = this._CooldownTimer.ToString("F0");
                }

                // This check comes before SetActive(true) below, so activeSelf still tells whether
                // the button was hidden on the previous call.
                if (this.m_OnShown != null && !this.m_KillButton.gameObject.activeSelf) this.m_OnShown();

                this.m_KillButton.gameObject.SetActive(true);
                this.m_KillButton.renderer.enabled = true;
            }
            else
            {
                this.m_KillButton.gameObject.SetActive(false);
                this.m_KillButton.renderer.enabled = false;
            }
            // Moves a button placed right of centre to the left side: x becomes -(x + 1.3) plus
            // buttonOffset.x, and buttonOffset.y is added to y. Example: x 1.0 with offset (0.5,
            // 0.2) gives x -1.8, which is no longer positive, so the step does not repeat.
            if (this.m_KillButton.transform.localPosition.x > 0) this.m_KillButton.transform.localPosition = new Vector3((this.m_KillButton.transform.localPosition.x + 1.3f) * -1f, this.m_KillButton.transform.localPosition.y, this.m_KillButton.transform.localPosition.z) + new Vector3(buttonOffset.x, buttonOffset.y, 0);
        }
    }
}
