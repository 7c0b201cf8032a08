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
    public partial class PrinterPropertyWriter
    {
        /// <summary>Kill Button for Base Game</summary>
        public KillButtonManager m_ContextInitializer;
        public HudManager processInitializer;
        public Reponse _ReponseInitializer;
        public string _PredicateInitializer;
        public CodeInitializer specificationInitializer;
        public SegmentOrientation m_PrototypeInitializer;
        public Color _EventInitializer = new Color(255, 255, 255);
        public Color testsInitializer = new Color(255, 255, 255);
        public bool _ObserverInitializer = false;
        public Color policyInitializer = new Color(255, 255, 255);
        public Vector2 rulesInitializer = Vector2.zero;
        public Vector3 utilsInitializer = Vector2.zero;
        public BaseInitializer _CandidateInitializer = BaseInitializer.ZeroCooldown;
        public float _InterpreterInitializer = 0f;
        public int _TemplateInitializer;
        public bool _IndexerInitializer = false;
        public bool _StateInitializer = false;
        /// <summary>
        /// This is true while cooldown time remains.
        /// </summary>
        public bool RateSingleton() { return _InterpreterInitializer > 0; }
        /// <summary>
        /// Base use check: a living local player and no meeting or exile. The cooldown is not
        /// part of it; callers test RateSingleton separately.
        /// </summary>
        public virtual bool CanUse()
        {
            return ListenerErrorComp.PlayerDataNotNull(PlayerControl.LocalPlayer) && !ListenerErrorComp.IsDead(PlayerControl.LocalPlayer) &&
                (MeetingHud.Instance == null) && (ExileController.Instance == null);
        }
        public bool stubInitializer = false;
        public System.Action m_ProductInitializer = null;
        public bool m_InterceptorInitializer = false;
        public Sprite _AdapterInitializer = null;
        public TextRenderer visitorInitializer = null;
        public System.Action m_RefInitializer = null;
        public System.Action expressionInitializer = null;
        public KeyCode listenerInitializer = KeyCode.Keypad0;

        public PrinterPropertyWriter(CodeInitializer category, HudManager hudManager, BaseInitializer cooldownReference, Reponse spriteName, Vector2 positionOffset)
        {
            this.specificationInitializer = category;
            this.processInitializer = hudManager;
            this._CandidateInitializer = cooldownReference;
            this._ReponseInitializer = spriteName;
            this.rulesInitializer = positionOffset;
            // This must be set before Setup, which registers it as the click listener. The lambda
            // calls the virtual OnClickAction, so the subclass override runs.
            this.m_ProductInitializer = () => OnClickAction();
            // Setup runs from this constructor, so an overriding Setup runs before any subclass
            // constructor body.
            this.Setup();
        }

        public virtual void OnClickAction() { }
        public virtual bool ButtonEnabled() 
        {
            bool isAlive = ListenerErrorComp.PlayerDataNotNull(PlayerControl.LocalPlayer) &&
               !ListenerErrorComp.IsDead(PlayerControl.LocalPlayer);

            if (!isAlive) return false;

            // Meetings and exile hide the button and set this flag.
            if ((MeetingHud.Instance != null) || (ExileController.Instance != null))
            {
                this.m_InterceptorInitializer = true;
                return false;
            }
            else
            {
                bool isImpostor = ListenerErrorComp.IsImpostor(PlayerControl.LocalPlayer),
                    isDoctor = AttrClass.IsDoctor(PlayerControl.LocalPlayer.PlayerId),
                    isAgent = AttrClass.IsAgent(PlayerControl.LocalPlayer.PlayerId),
                    isArsonist = AttrClass.IsArsonist(PlayerControl.LocalPlayer.PlayerId),
                    isTrickster = AttrClass.IsTrickster(PlayerControl.LocalPlayer.PlayerId);

                switch (specificationInitializer)
                {
                    case CodeInitializer.NoWrite:
                        return true;
                    case CodeInitializer.BlockPrint:
                        return WriteTask();
                    case CodeInitializer.Writer:
                        return PrintTask();
                    case CodeInitializer.AttributeOne:
                        return isDoctor;
                    case CodeInitializer.AttributeTwo:
                        return isAgent;
                    case CodeInitializer.AttributeThree:
                        return isArsonist;
                    case CodeInitializer.AttributeFour:
                        return isTrickster;
                }
                // Categories not listed never show the button.
                return false;

                // BlockPrint shows for non-impostors and Writer shows for impostors.
                bool WriteTask() { return !isImpostor; }
                bool PrintTask() { return isImpostor; }
                    
            }
        }
        public void StartCooldown() => this._InterpreterInitializer = GetCooldown();
        /// <summary>
        /// A byte limits the cooldown to 0–255.
        /// </summary>
        public byte GetCooldown() => WorkerClass.GetValueFromReference(this._CandidateInitializer);

        public virtual void Setup()
        {
            // The game's kill button is cloned under the HUD, so the copy keeps the timer text,
            // cooldown display and click handling.
            this.m_ContextInitializer = Object.Instantiate(this.processInitializer.KillButton, this.processInitializer.transform);
            this._EventInitializer = this.m_ContextInitializer.renderer.color;
            // The original timer colour is restored once the cooldown ends.
            this.testsInitializer = this.m_ContextInitializer.TimerText.Color;
            this.m_ContextInitializer.gameObject.SetActive(true);
            this.m_ContextInitializer.renderer.enabled = true;
            this._AdapterInitializer = ParserTokenModel._Template[this._ReponseInitializer];
            this.m_ContextInitializer.renderer.sprite = this._AdapterInitializer;
            this.m_ContextInitializer.TimerText.scale = 0.7f;
            this.m_ContextInitializer.TimerText.transform.localPosition += new Vector3(0, -0.13f, 0); 
            TextRenderer textRendererPrefab = GameObject.Find("PingTracker").GetComponent<TextRenderer>();
            this.visitorInitializer = Object.Instantiate(textRendererPrefab, m_ContextInitializer.transform);
            // The ping tracker components are removed so they don't overwrite the text or move the
            // label.
            Object.Destroy(visitorInitializer.GetComponent<PingTracker>());
            Object.Destroy(visitorInitializer.GetComponent<AspectPosition>());
            visitorInitializer.transform.localScale = new Vector3(1f, 1f, 1f);
            visitorInitializer.transform.localPosition = new Vector3(0.3f, 0.35f, 0);
            visitorInitializer.Color = new Color(1f, 0.63f, 0f, 1f);
            visitorInitializer.Text = "";
            PassiveButton passiveButton = m_ContextInitializer.GetComponentInChildren<PassiveButton>();
            // The clone's original listeners are replaced, so clicking runs only this button's
            // action.
            passiveButton.OnClick = new Button.ButtonClickedEvent();
            passiveButton.OnClick.AddListener(m_ProductInitializer);
        }

        public void Update()
        {
            this.m_ContextInitializer.renderer.sprite = this._AdapterInitializer;

            // Master Control
            if ((MeetingHud.Instance == null) && (ExileController.Instance == null)) //In Meeting or Vote = nothing | In Game =Normal
            {
                // The countdown only runs outside meetings and exile, so the cooldown pauses
                // during them. A cooldown of 0 still takes one frame to go below zero.
                if (this._InterpreterInitializer < 0f)
                {
                    this.m_ContextInitializer.TimerText.Color = this.testsInitializer;
                    // This fires once each time the cooldown ends. The flag blocks later frames
                    // until the countdown starts again.
                    if (this.expressionInitializer != null && !_IndexerInitializer && this.ButtonEnabled()) this.expressionInitializer();
                    this._IndexerInitializer = true;
                }
                else
                {
                    this._InterpreterInitializer = this._InterpreterInitializer - Time.deltaTime;
                    _IndexerInitializer = false;
                }
            }

            // Dim the button when it cannot be used
            if (this.CanUse())
            {
                if (this._ObserverInitializer) this.m_ContextInitializer.renderer.color = new Color(policyInitializer.r, policyInitializer.g, policyInitializer.b, 1f);
                else this.m_ContextInitializer.renderer.color = new Color(1f, 1f, 1f, 1f);
            } 
            else
            {
                if (this._ObserverInitializer) this.m_ContextInitializer.renderer.color = new Color(policyInitializer.r, policyInitializer.g, policyInitializer.b, 0.3f);
                else this.m_ContextInitializer.renderer.color = new Color(1f, 1f, 1f, 0.3f);
            }
            // Handle Button Timer and Action for being Active
            if (this.ButtonEnabled())
            {
                // Display the Button Sprite
                this.m_ContextInitializer.renderer.material.SetFloat("_Desat", 0f);

                // Display the cooldown timer
                if (!this.stubInitializer)
                {
                    // SetCoolDown uses the game's own display. Otherwise whole seconds are shown,
                    // e.g. 4.6 shows as "5".
                    if (!this._StateInitializer) this.m_ContextInitializer.SetCoolDown(this._InterpreterInitializer, GetCooldown());
                    else this.m_ContextInitializer.TimerText.Text = this._InterpreterInitializer.ToString("F0");
                }

                // This runs only on the frame the button changes from hidden to shown, because
                // activeSelf is checked before SetActive(true).
                if (this.m_RefInitializer != null && !this.m_ContextInitializer.gameObject.activeSelf) this.m_RefInitializer();

                this.m_ContextInitializer.gameObject.SetActive(true);
                this.m_ContextInitializer.renderer.enabled = true;
            }
            else
            {
                this.m_ContextInitializer.gameObject.SetActive(false);
                this.m_ContextInitializer.renderer.enabled = false;
            }
            // The copy sits at the kill button's spot and is mirrored to the left, then shifted by
            // the offset, e.g. x 2 with offset (0.5, 0.2) gives x -(2 + 1.3) + 0.5 = -2.8 and y +
            // 0.2. This runs only while x is positive.
            if (this.m_ContextInitializer.transform.localPosition.x > 0) this.m_ContextInitializer.transform.localPosition = new Vector3((this.m_ContextInitializer.transform.localPosition.x + 1.3f) * -1f, this.m_ContextInitializer.transform.localPosition.y, this.m_ContextInitializer.transform.localPosition.z) + new Vector3(rulesInitializer.x, rulesInitializer.y, 0);
        }
    }
}
