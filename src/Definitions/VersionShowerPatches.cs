/*
 * Adds the mod's credit text to the version label and the ping display, and runs a streamer-mode
 * toggle on the menu. The Start postfix writes the credits either into a text renderer mentioning
 * Reactor or into the game's version text, saves that as m_BaseText, and builds a clickable sprite
 * button when a BottomButtons object exists. Each click calls ToggleStreamerMode, which flips the
 * flag, loads the matching embedded image and rewrites the same label. The ping postfix appends
 * the credits on every update and, for a hat listed in CustomHatTable, the hat's two fields.
 */
using HarmonyLib;

using UnityEngine;
using UnityEngine.UI;

using System.Reflection;

using TownOfImpostors.Composer;

using TownOfImpostors.Configurations;

using TownOfImpostors.Roles;
using TownOfImpostors.Shared;

using TownOfImpostors.Structs;

namespace TownOfImpostors.Definitions
{
    /// <summary>
    /// Version text and streamer-mode state. The shown text is always m_BaseText (the base
    /// text with credits) followed by m_StreamerModeLine (the streamer-mode line).
    /// </summary>
    static class VersionShowerPatches
    {
        public static TextRenderer reactorText = null;

        public static bool m_ReactorPresent = false;

        public static string m_BaseText = "";

        public static string m_StreamerModeLine = "";

        public static bool _StreamerModeOn = false;

        public static SpriteRenderer _StreamerButtonRenderer = null;

        public static Sprite streamerButtonSprite = null;
        

        /// <summary>
        /// Flips streamer mode, rebuilds the mode line and swaps the button sprite. This needs
        /// _StreamerButtonRenderer, which the Start patch creates only when "BottomButtons" exists.
        /// </summary>
        public static void ToggleStreamerMode(VersionShower versionShower)
        {
            // The mode line is rebuilt from the new state, so the label shows the current on or
            // off value.
            _StreamerModeOn = !_StreamerModeOn;

            var modeState = _StreamerModeOn ? "开" : "关";
            m_StreamerModeLine = "\n主播模式: " + modeState;

            var resourceName = _StreamerModeOn ? "TownOfImpostors.Resources.stream_mode_on.png" : "TownOfImpostors.Resources.stream_mode.png";
            // LoadImage resizes the 2x2 texture to the embedded PNG's own size. The sprite rect
            // then covers the whole image, with a centred pivot at 175 pixels per unit.
            var texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
            var assembly = Assembly.GetExecutingAssembly();
            var resourceStream = assembly.GetManifestResourceStream(resourceName);
            var imageData = Roles.Helpers.ReadFully(resourceStream);
            ImageLoader.LoadImage(texture, imageData, false);
            // The previous toggle's sprite and texture are destroyed, so they do not pile up.
            if (streamerButtonSprite != null) { UnityEngine.Object.Destroy(streamerButtonSprite.texture); UnityEngine.Object.Destroy(streamerButtonSprite); }
            streamerButtonSprite = Sprite.Create(texture,
                new Rect(0.0f, 0.0f, texture.width, texture.height),
                new Vector2(0.5f, 0.5f), 175f);

            _StreamerButtonRenderer.sprite = streamerButtonSprite;

            // Unity's bool test on reactorText is false for null or destroyed objects. In that
            // case the game's version text gets the line instead.
            if (reactorText) reactorText.Text = m_BaseText + m_StreamerModeLine;
            else versionShower.text.Text = m_BaseText + m_StreamerModeLine;
        }

        [HarmonyPatch(typeof(VersionShower), "Start")]
        private static class VersionShowerStartPatch
        {
            private static void Postfix(VersionShower __instance)
            {
                var versionShower = __instance;
                var foundTextMeshes = (TextRenderer[])Object.FindObjectsOfType<TextRenderer>();
                // If several renderers contain "Reactor", the last one found is kept.
                for (var i = 0; i < foundTextMeshes.Length; i++)
                    if (foundTextMeshes[i].Text.Contains("Reactor"))
                        reactorText = foundTextMeshes[i];

                var modeState = _StreamerModeOn ? "开" : "关";

                // With a Reactor text, the credits are appended to it. Otherwise the game's
                // version text is prefixed with the game name and gets the same credits.
                if (reactorText)
                {
                    m_ReactorPresent = true;
                    reactorText.Text +=
                        "\n[FFA500FF]" + "内鬼小镇" + " " +
                        "v1.7.1" + "\n" + "模组作者" + " " + "GalvoTix (GalvoTix#1111)" +
                        "\n" +  "美工" + " " + "Nox (Alrotia#1643)" + "\n" + "Antian汉化组汉化";
                    // m_BaseText is saved before the mode line is added, so toggles replace only
                    // that line.
                    m_BaseText = reactorText.Text;
                }
                else
                {
                    m_ReactorPresent = false;
                    versionShower.text.Text =
                        "Among Us" + " " + versionShower.text.Text +
                        "\n[FFA500FF]" + "内鬼小镇" +
                        " " + "v1.7.1" + "\n" + "模组作者" + " " +
                        "GalvoTix (GalvoTix#1111)" + "\n" + "美工" + " " + "Nox (Alrotia#1643)" + "\n" +
                        "Antian汉化组汉化";
                    m_BaseText = versionShower.text.Text;
                }

                m_StreamerModeLine = "\n主播模式: " + modeState;

                if (reactorText) reactorText.Text = m_BaseText + m_StreamerModeLine;
                else versionShower.text.Text = m_BaseText + m_StreamerModeLine;

                // If "BottomButtons" is not found, no toggle button exists and
                // _StreamerButtonRenderer stays null.
                var bottomButtons = GameObject.Find("BottomButtons");
                if (bottomButtons != null)
                {
                    var resourceName = _StreamerModeOn ? "TownOfImpostors.Resources.stream_mode_on.png" : "TownOfImpostors.Resources.stream_mode.png";
                    var texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
                    var assembly = Assembly.GetExecutingAssembly();
                    var resourceStream = assembly.GetManifestResourceStream(resourceName);
                    var imageData = Roles.Helpers.ReadFully(resourceStream);
                    ImageLoader.LoadImage(texture, imageData, false);
                    streamerButtonSprite = Sprite.Create(texture,
                        new Rect(0.0f, 0.0f, texture.width,
                            texture.height),
                        new Vector2(0.5f, 0.5f), 175f);

                    var toggleButton = new GameObject("StreamerModeButton");
                    toggleButton.transform.SetParent(bottomButtons.transform, false);
                    // Layer 5 is Unity's built-in UI layer.
                    toggleButton.layer = 5;
                    toggleButton.transform.position = new Vector3(0f, 0f, 0f);
                    toggleButton.transform.localPosition = new Vector3(0f, 0f, 0f);
                    _StreamerButtonRenderer = toggleButton.AddComponent<SpriteRenderer>();
                    _StreamerButtonRenderer.sprite =
                        streamerButtonSprite;

                    var passiveButton = toggleButton.AddComponent<PassiveButton>();
                    // A 0.75 by 0.75 trigger collider gives the button its clickable area.
                    var collider2D = toggleButton.AddComponent<BoxCollider2D>();
                    collider2D.isTrigger = true;
                    collider2D.size = new Vector2(0.75f, 0.75f);
                    passiveButton.OnMouseOver = new UnityEngine.Events.UnityEvent();
                    passiveButton.OnMouseOut = new UnityEngine.Events.UnityEvent();
                    // The existing calls are cleared and the event is replaced, so a click runs
                    // only the toggle listener.
                    passiveButton.OnClick.m_Calls.Clear();
                    passiveButton.OnClick = new UnityEngine.UI.Button.ButtonClickedEvent();
                    // The lambda captures this VersionShower, so later clicks rewrite its text.
                    passiveButton.OnClick.AddListener((System.Action) (() => { ToggleStreamerMode(versionShower); }));
                }
            }
        }

        [HarmonyPatch(typeof(PingTracker), "Update")]
        private static class PingTrackerUpdatePatch
        {
            private static void Postfix(ref PingTracker __instance)
            {
                // The credits are appended on each Update call.
                __instance.text.Text +=
                    "\n[FFA500FF]" + "内鬼小镇" + " " + "v1.7.1" +
                    "\n" + "模组作者" + " " + "GalvoTix (GalvoTix#1111)" + "\n" +
                    "美工" + " " +
                    "Nox (Alrotia#1643)" + "\n" + "Antian汉化组汉化";

                // If the hat name parses as a CustomHatName with an entry in
                // CustomHatTable.m_Hats, that entry's two fields are added as an extra line.
                if (PlayerControlExtensions.PlayerDataNotNull(PlayerControl.LocalPlayer) &&
                    System.Enum.TryParse(PlayerControl.LocalPlayer.HatRenderer.Hat.name,
                        out CustomHatName hatType) &&
                    (CustomHatTable.m_Hats.ContainsKey(hatType)))
                {
                    var hatInfo = CustomHatTable.m_Hats[hatType];

                    __instance.text.Text += "\n" +
                                            "[1FB8FFFF]" +
                                            hatInfo.m_HatName + " " +
                                            "作者" + " " +
                                            hatInfo.author + "[FFFFFFFF]";
                }
            }
        }
    }
}
