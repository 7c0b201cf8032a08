/*
 * Adds the plug-in's option table (OptionTables.optionRows, grouped by OptionTables.m_Pages) to
 * the game's options menu, its settings text and its option data through Harmony patches. When the
 * menu starts, rows are cloned from the game's own template rows, stacked 0.5 apart below the
 * built-in ones and appended to the menu's IGFJIPMAJHF array. Side bookmarks scroll to each page's
 * header. Edits go through OnValueChanged into each row's stored byte m_Value on the host, and the
 * stored bytes are written after the game's own options and read back in the same table order.
 * Option and page ids double as StringNames, so the patched GetString and the OnEnable patches
 * tell the plug-in's rows from the game's by Title.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using HarmonyLib;
using Hazel;
using Il2CppSystem.IO;
using UnhollowerBaseLib;
using UnityEngine;
using UnityEngine.UI;
using TownOfImpostors.Definitions;
using TownOfImpostors.Models;
using TownOfImpostors.Properties;
using TownOfImpostors.Writers;

namespace TownOfImpostors.Classes
{
    internal static class GameOptionsPatches
    {
        /// <summary>
        /// Counts the rows added by the Add* methods since the menu last started. Each new row's y
        /// is -7.85 - 0.5 × this count, so the first added row sits at -8.35 and the fourth at
        /// -9.85.
        /// </summary>
        private static int m_AddedRowCount = 0;
        private static int decoratorInitializer = 0;
        /// <summary>
        /// Cached by the IGDMNKLDEPI.PGDIEOCAHEK prefix when m_ReactorPresent is false. Once set it
        /// stays set, so the lookup and the rescale happen once.
        /// </summary>
        public static TextRenderer gameSettingsText = null;
        /// <summary>
        /// The Scroller that holds the options menu, set in the Start postfix. Its scroll bound and
        /// the bookmark snap positions both count rows at 0.5 units each.
        /// </summary>
        public static Scroller _OptionsScroller = null;
        /// <summary>
        /// Sprite of the scene's GameTab-Background, copied onto the bookmark strip. If that object
        /// is not found on a later Start, the sprite from an earlier menu is kept.
        /// </summary>
        public static Sprite tabBackgroundSprite = null;
        /// <summary>
        /// Links each cloned menu row to its table option, so that option data read through a
        /// BinaryReader can refresh the visible rows. Rebuilt on every menu Start.
        /// </summary>
        private static List<OptionRowBinding> _RowBindings = new List<OptionRowBinding>();
        /// <summary>
        /// Every row the Add* methods cloned, headers included, in creation order. They are
        /// appended to the menu's IGFJIPMAJHF after all pages are built.
        /// </summary>
        private static List<OptionBehaviour> _AddedRows = new List<OptionBehaviour>();

        public class OptionRowBinding
        {
            public OptionBehaviour optionRow;
            public CustomOptionId m_OptionReference;
        }

        [HarmonyPatch(typeof(TranslationController), nameof(TranslationController.GetString), new Type[] { typeof(StringNames), typeof(Il2CppReferenceArray<Il2CppSystem.Object>) })]
        private static class TranslationControllerGetStringPatch
        {
            // Option rows are checked before pages. A matching row returns its _Title, a matching
            // page returns its page id's enum name, and returning false skips the game's lookup.
            // Any other id falls through to the game. The Add* methods and the OnEnable patches
            // also call this directly with an empty string to fetch a title; the text stays empty
            // when nothing matches.
            public static bool Prefix([HarmonyArgument(0)] StringNames stringName, ref string __result)
            {
                for (int i = 0; i < OptionTables.optionRows.Length; i++)
                    if ((int)stringName == (int)OptionTables.optionRows[i]._Option)
                    {
                        __result = OptionTables.optionRows[i]._Title;
                        return false;
                    }
                for (int i = 0; i < OptionTables.m_Pages.Length; i++)
                    if ((int)stringName == (int)OptionTables.m_Pages[i].m_PageId)
                    {
                        __result = OptionTables.m_Pages[i].m_PageId.ToString();
                        return false;
                    }
                return true;
            }
        }

        [HarmonyPatch(typeof(CustomPlayerMenu), nameof(CustomPlayerMenu.Start))]
        private class CustomPlayerMenuStartPatch
        {
            public static void Postfix(CustomPlayerMenu __instance)
            {
                // The menu's Background child, when present, has its PassiveButton turned off so
                // it no longer takes clicks.
                Transform background = __instance.transform.FindChild("Background");
                if (background != null) background.GetComponent<PassiveButton>().enabled = false;
            }
        }

        [HarmonyPatch(typeof(GameOptionsMenu), nameof(GameOptionsMenu.Update))]
        private class GameOptionsMenuUpdatePatch
        {
            public static void Postfix(GameOptionsMenu __instance)
            {
                // Keeps the scroll range in step with the row count: at 0.5 units per row, a menu
                // of 40 rows can scroll to 20. This is skipped when m_ReactorPresent is true or no
                // scroller was found.
                if (!VersionShowerPatches.m_ReactorPresent && _OptionsScroller)
                    _OptionsScroller.YBounds.max = __instance.IGFJIPMAJHF.Count * 0.5f;
            }
        }

        [HarmonyPatch(typeof(GameOptionsMenu), nameof(GameOptionsMenu.Start))]
        public static class GameOptionsMenuStartPatch
        {
            /// <summary>
            /// Runs when a plug-in row is edited, and it does nothing unless this client is the
            /// host (HostId equal to ClientId). Other clients' bytes change only when option data
            /// is read by the reader postfixes below.
            /// </summary>
            public static void OnValueChanged(OptionBehaviour option)
            {
                if (AmongUsClient.Instance && AmongUsClient.Instance.HostId == AmongUsClient.Instance.ClientId)
                {
                    // The edited row is found by its Title, which is the option id. A toggle
                    // stores 1 or 0. Every other kind stores GetInt, and Convert.ToByte throws an
                    // OverflowException for a value outside 0..255.
                    for (int i = 0; i < OptionTables.optionRows.Length; i++)
                        if ((int)option.Title == (int)OptionTables.optionRows[i]._Option)
                        {
                            if (OptionTables.optionRows[i].m_Kind == OptionKind.TOGGLE)
                                OptionTables.optionRows[i].m_Value = Convert.ToByte(option.GetBool());
                            else
                                OptionTables.optionRows[i].m_Value = Convert.ToByte(option.GetInt());
                            break;
                        }

                    // The stored byte is already updated at this point; sending the settings with
                    // RpcSyncSettings is skipped when there is no local player.
                    PlayerControl localPlayer = PlayerControl.LocalPlayer;
                    if (localPlayer != null)
                        localPlayer.RpcSyncSettings(PlayerControl.GameOptions);
                }
            }

            /// <summary>
            /// Rebuilds the plug-in rows every time the game's menu starts. The counter and both
            /// lists are reset first, so positions start again just below -7.85 and bindings to
            /// rows from an earlier menu are dropped.
            /// </summary>
            public static void Postfix(ref GameOptionsMenu __instance)
            {
                GameObject gameTabBackground = GameObject.Find("GameTab-Background");
                if (gameTabBackground != null)
                    tabBackgroundSprite = gameTabBackground.GetComponent<SpriteRenderer>()?.sprite;
                // Found among the menu's parents. It is null when the menu has no Scroller above
                // it, and then the bound update and the bookmark snapping do nothing.
                _OptionsScroller = __instance.GetComponentInParent<Scroller>();
                m_AddedRowCount = 0;
                _RowBindings.Clear();
                _AddedRows.Clear();

                // Pages flagged hasNoOptions get no header here. Every other page gets a header
                // first and then its rows in table order; that order fixes each row's position and
                // the bookmark targets found later.
                for (int i = 0; i < OptionTables.m_Pages.Length; i++)
                    if (!OptionTables.m_Pages[i].hasNoOptions)
                    {
                        AddHeader(ref __instance, OptionTables.m_Pages[i].m_PageId.ToString(), OptionTables.m_Pages[i]._HexColor, (StringNames)OptionTables.m_Pages[i].m_PageId);
                        for (int j = 0; j < OptionTables.optionRows.Length; j++)
                            if (OptionTables.optionRows[j]._PageId == OptionTables.m_Pages[i].m_PageId)
                                switch (OptionTables.optionRows[j].m_Kind)
                                {
                                    // Each kind clones its template and sets its own range. The
                                    // binding keeps the option id, so the BinaryReader postfix can
                                    // refresh this row. A row of any kind not listed in this
                                    // switch gets no menu row.
                                    case OptionKind.NUMBER:
                                        _RowBindings.Add(new OptionRowBinding
                                        {
                                            optionRow = AddNumberOption(ref __instance, (StringNames)OptionTables.optionRows[j]._Option, OptionTables.optionRows[j].m_Value, OptionTables.optionRows[j]._Min, OptionTables.optionRows[j].m_Max),
                                            m_OptionReference = OptionTables.optionRows[j]._Option
                                        });
                                        continue;
                                    case OptionKind.TIMER:
                                        _RowBindings.Add(new OptionRowBinding
                                        {
                                            optionRow = AddTimerNumberOption(ref __instance, (StringNames)OptionTables.optionRows[j]._Option, OptionTables.optionRows[j].m_Value, OptionTables.optionRows[j]._Min, OptionTables.optionRows[j].m_Max, OptionTables.optionRows[j].step),
                                            m_OptionReference = OptionTables.optionRows[j]._Option
                                        });
                                        continue;
                                    case OptionKind.TOGGLE:
                                        _RowBindings.Add(new OptionRowBinding
                                        {
                                            optionRow = AddToggleOption(ref __instance, (StringNames)OptionTables.optionRows[j]._Option, OptionTables.optionRows[j].m_Value),
                                            m_OptionReference = OptionTables.optionRows[j]._Option
                                        });
                                        continue;
                                    case OptionKind.PERCENTAGE:
                                        _RowBindings.Add(new OptionRowBinding
                                        {
                                            optionRow = AddPercentageOption(ref __instance, (StringNames)OptionTables.optionRows[j]._Option, OptionTables.optionRows[j].m_Value),
                                            m_OptionReference = OptionTables.optionRows[j]._Option
                                        });
                                        continue;
                                }
                    }

                // Passing true also returns inactive toggles. Any inactive one is switched on with
                // its PassiveButton disabled.
                ToggleOption[] toggleOptions = __instance.GetComponentsInChildren<ToggleOption>(true);
                for (int i = 0; i < toggleOptions.Length; i++)
                {
                    if (!toggleOptions[i].gameObject.activeSelf)
                    {
                        toggleOptions[i].gameObject.SetActive(true);
                        toggleOptions[i].GetComponentInChildren<PassiveButton>().enabled = false;
                    }
                    // Each toggle's click box keeps its height but is narrowed to 0.5 wide and
                    // moved 1.6 to the right.
                    BoxCollider2D toggleCollider = toggleOptions[i].gameObject.GetComponent<BoxCollider2D>();
                    if (toggleCollider != null)
                    {
                        toggleCollider.size = new Vector2(0.5f, toggleCollider.size.y);
                        toggleCollider.offset = new Vector2(1.6f, 0);
                    }
                }

                // The cloned rows are appended to the game's row array. Its Count drives the
                // scroll bound in the Update postfix, and its indices become bookmark targets at
                // 0.5 per row.
                __instance.IGFJIPMAJHF = __instance.IGFJIPMAJHF.Concat(_AddedRows).ToArray<OptionBehaviour>();

                // Bookmarks come last, because their targets are found by searching the array that
                // now holds the appended rows.
                CreateBookmarks(__instance);
            }

            /// <summary>
            /// Draws a background strip and one labelled bookmark per page beside the menu;
            /// clicking a bookmark snaps the scroller to that page's header. A PingTracker must be
            /// in the scene, because the labels copy its font and material.
            /// </summary>
            public static void CreateBookmarks(GameOptionsMenu __instance)
            {
                GameObject background = new GameObject("GameOptionsBookmarkBackground");
                background.transform.SetParent(__instance.transform, false);
                var spriteRenderer = background.AddComponent<SpriteRenderer>();
                // Created under the menu, then moved up to the menu's parent with
                // worldPositionStays false, so the local position and scale set next are relative
                // to that parent.
                background.transform.SetParent(background.transform.parent.parent, false);
                background.layer = 5;
                background.transform.localPosition = new Vector3(3.15f, 0f, 0f);
                background.transform.localScale = new Vector3(2.2f, 9f, 0f);
                spriteRenderer.sprite = tabBackgroundSprite;
                background.gameObject.SetActive(true);

                PingTracker pingTracker = UnityEngine.Object.FindObjectOfType<PingTracker>();
                TextRenderer refText = pingTracker.GetComponent<TextRenderer>();
                MeshRenderer refRender = pingTracker.GetComponent<MeshRenderer>();

                // Counts only the bookmarks actually made, so skipped pages leave no gap. Bookmark
                // n sits at y = 1.3 - 0.2 × n, so the third one (n = 2) is at 0.9.
                int bookmarkCount = 0;
                for (int i = 0; i < OptionTables.m_Pages.Length; i++)
                {
                    // Declared inside the loop, so each click listener captures its own target and
                    // not the last page's.
                    float posOfTab = 0;
                    // The settings section gets a bookmark even when its role entry is flagged
                    // hasNoOptions. It always snaps to the top.
                    if (!OptionTables.m_Pages[i].hasNoOptions || OptionTables.m_Pages[i].m_PageId == OptionPage.设置)
                    {
                        GameObject bookmark = new GameObject(OptionTables.m_Pages[i].m_PageId.ToString() + "_bookmark");
                        bookmark.transform.SetParent(__instance.transform, false);
                        var buttonBehavior = bookmark.AddComponent<ButtonBehavior>();
                        var boxCollider = bookmark.AddComponent<BoxCollider2D>();
                        // create text
                        GameObject labelObject = new GameObject(OptionTables.m_Pages[i].m_PageId.ToString() + "_bookmark_text");
                        labelObject.transform.SetParent(bookmark.transform, false);
                        labelObject.layer = 5;
                        labelObject.transform.position += new Vector3(0, 0.1f);
                        var text = labelObject.AddComponent<TextRenderer>();
                        MeshRenderer renderer = labelObject.GetComponent<MeshRenderer>();
                        renderer.material = refRender.material;
                        text.FontData = refText.FontData;
                        text.Text = OptionTables.m_Pages[i].m_PageId.ToString();
                        text.Color = OptionTables.m_Pages[i].color;
                        text.scale = 0.5f;
                        text.scaleToFit = true;
                        text.maxWidth = 0.6f;

                        // Moved up to the menu's parent like the background, so the local position
                        // below is relative to that parent.
                        bookmark.transform.SetParent(bookmark.transform.parent.parent, false);
                        bookmark.transform.localPosition = new Vector3(2.8f, 1.3f - 0.2f * bookmarkCount, 0f);
                        bookmarkCount++;
                        boxCollider.isTrigger = true;
                        boxCollider.size = new Vector2(0.7f, 0.25f);
                        boxCollider.offset = new Vector2(0.2f, 0f);
                        bookmark.layer = 5;

                        buttonBehavior.OnClick = new Button.ButtonClickedEvent();
                        // Pages other than OptionPage.设置 target k × 0.5 for the row whose Title
                        // equals the page id, which is the page's header from AddHeader. A header
                        // at index 24 gives 12. If several rows match, the last one wins; with no
                        // match the target stays 0.
                        posOfTab = 0f;
                        if (OptionTables.m_Pages[i].m_PageId == OptionPage.设置)
                            posOfTab = 0.0f;
                        else
                            for (int k = 0; k < __instance.IGFJIPMAJHF.Count; k++)
                                if ((int)__instance.IGFJIPMAJHF[k].Title == (int)OptionTables.m_Pages[i].m_PageId)
                                    posOfTab = k * 0.5f;
                        // On click, the listener passes this page's captured target to
                        // ScrollerSnapTo.
                        buttonBehavior.OnClick.AddListener((System.Action)delegate { ScrollerSnapTo(posOfTab); });
                        buttonBehavior.OnEnable();
                        bookmark.gameObject.SetActive(true);
                    }
                }
            }

            /// <summary>
            /// Moves the scroller's inner content to the given y and keeps its x and z; nothing
            /// happens before a scroller has been found.
            /// </summary>
            public static void ScrollerSnapTo(float position)
            {
                if (_OptionsScroller != null)
                    _OptionsScroller.Inner.localPosition = new Vector3(_OptionsScroller.Inner.localPosition.x, position, _OptionsScroller.Inner.localPosition.z);
            }

            /// <summary>
            /// A blank spacer, cloned from the number template whose Title is (StringNames)133,
            /// with its second and third children hidden and an empty title. It takes a position
            /// slot and joins _AddedRows but gets no binding. First() throws when the menu has no
            /// such template, and the same holds for every Add* method.
            /// </summary>
            public static void AddEmpty(ref GameOptionsMenu __instance)
            {
                m_AddedRowCount++;
                NumberOption numberOption = UnityEngine.Object.Instantiate(__instance.GetComponentsInChildren<NumberOption>(true).ToList<NumberOption>().Where(x => x.Title == (StringNames)133).First<NumberOption>(), __instance.transform);
                numberOption.transform.localPosition = new Vector3(numberOption.transform.localPosition.x, -7.85f - 0.5f * m_AddedRowCount, numberOption.transform.localPosition.z);
                numberOption.transform.GetChild(1).gameObject.SetActive(false);
                numberOption.transform.GetChild(2).gameObject.SetActive(false);
                numberOption.TitleText.Text = "";
                _AddedRows.Add(numberOption);
            }

            /// <summary>
            /// A page header cloned from the toggle template whose Title is (StringNames)275. Its
            /// handler does nothing, so clicking it changes no option, and its second and third
            /// children are hidden. Its Title is set to the page id, and that is how the
            /// ToggleOption OnEnable patch and the bookmark search find it.
            /// </summary>
            public static void AddHeader(ref GameOptionsMenu __instance, string headerTitle, string hexColor, StringNames title)
            {
                m_AddedRowCount++;
                ToggleOption toggleOption = UnityEngine.Object.Instantiate(__instance.GetComponentsInChildren<ToggleOption>(true).ToList<ToggleOption>().Where(x => x.Title == (StringNames)275).First<ToggleOption>(), __instance.transform);
                bool templateActive = toggleOption.gameObject.activeSelf;
                if (toggleOption != null)
                {
                    toggleOption.OnValueChanged = (Il2CppSystem.Action<OptionBehaviour>)new System.Action<OptionBehaviour>((response) =>
                    {
                    });
                    toggleOption.transform.localPosition = new Vector3(toggleOption.transform.localPosition.x, -7.85f - 0.5f * m_AddedRowCount, toggleOption.transform.localPosition.z);
                    toggleOption.transform.GetChild(1).gameObject.SetActive(false);
                    toggleOption.transform.GetChild(2).gameObject.SetActive(false);

                    // An inactive template gives an inactive clone, so the header is switched on
                    // with its PassiveButton disabled.
                    if (!templateActive)
                    {
                        toggleOption.GetComponentInChildren<PassiveButton>().enabled = false;
                        toggleOption.gameObject.SetActive(true);
                    }

                    toggleOption.Title = title;
                    // The page name is wrapped in the page's colour tag and closed with the
                    // [FFFFFFFF] tag.
                    toggleOption.TitleText.Text = string.Format("[{0}]{1}[FFFFFFFF]", hexColor, headerTitle);
                }
                _AddedRows.Add(toggleOption);
            }

            /// <summary>
            /// A percentage row ranges from 0 to 100 in steps of 5 and starts at the stored byte,
            /// so a stored 35 shows 35 and one step up gives 40.
            /// </summary>
            public static OptionBehaviour AddPercentageOption(ref GameOptionsMenu __instance, StringNames title, int value)
            {
                m_AddedRowCount++;
                NumberOption numberOption = UnityEngine.Object.Instantiate(__instance.GetComponentsInChildren<NumberOption>(true).ToList<NumberOption>().Where(x => x.Title == (StringNames)133).First<NumberOption>(), __instance.transform);
                if (numberOption != null)
                {
                    // Edits on the clone go to OnValueChanged, which finds the table row by the
                    // Title set below.
                    numberOption.OnValueChanged = (Il2CppSystem.Action<OptionBehaviour>)new System.Action<OptionBehaviour>(OnValueChanged);
                    numberOption.transform.localPosition = new Vector3(numberOption.transform.localPosition.x, -7.85f - 0.5f * m_AddedRowCount, numberOption.transform.localPosition.z);
                    numberOption.Title = title;
                    numberOption.Value = value;
                    numberOption.ValidRange.min = 0f;
                    numberOption.ValidRange.max = 100f;
                    numberOption.Increment = 5f;
                    string text = "";
                    TranslationControllerGetStringPatch.Prefix(numberOption.Title, ref text);
                    numberOption.TitleText.Text = text;
                    numberOption.gameObject.AddComponent<OptionBehaviour>();
                }
                _AddedRows.Add(numberOption);
                return numberOption;
            }

            /// <summary>
            /// A number row takes its range from the table's _Min and m_Max; its step is whatever
            /// the cloned template had.
            /// </summary>
            public static OptionBehaviour AddNumberOption(ref GameOptionsMenu __instance, StringNames title, int value, float minValue, float maxValue)
            {
                m_AddedRowCount++;
                NumberOption numberOption = UnityEngine.Object.Instantiate(__instance.GetComponentsInChildren<NumberOption>(true).ToList<NumberOption>().Where(x => x.Title == (StringNames)133).First<NumberOption>(), __instance.transform);
                if (numberOption != null)
                {
                    numberOption.OnValueChanged = (Il2CppSystem.Action<OptionBehaviour>)new System.Action<OptionBehaviour>(OnValueChanged);
                    numberOption.transform.localPosition = new Vector3(numberOption.transform.localPosition.x, -7.85f - 0.5f * m_AddedRowCount, numberOption.transform.localPosition.z);
                    numberOption.Title = title;
                    numberOption.Value = value;
                    numberOption.ValidRange.min = minValue;
                    numberOption.ValidRange.max = maxValue;
                    string text = "";
                    TranslationControllerGetStringPatch.Prefix(numberOption.Title, ref text);
                    numberOption.TitleText.Text = text;
                    numberOption.gameObject.AddComponent<OptionBehaviour>();
                }
                _AddedRows.Add(numberOption);
                return numberOption;
            }

            /// <summary>
            /// A timer row is cloned from the template whose Title is (StringNames)140, and its
            /// Increment comes from the table row's step.
            /// </summary>
            public static OptionBehaviour AddTimerNumberOption(ref GameOptionsMenu __instance, StringNames title, int value, float minValue, float maxValue, float increments)
            {
                m_AddedRowCount++;
                NumberOption numberOption = UnityEngine.Object.Instantiate(__instance.GetComponentsInChildren<NumberOption>(true).ToList<NumberOption>().Where(x => x.Title == (StringNames)140).First<NumberOption>(), __instance.transform);
                if (numberOption)
                {
                    numberOption.OnValueChanged = (Il2CppSystem.Action<OptionBehaviour>)new System.Action<OptionBehaviour>(OnValueChanged);
                    numberOption.transform.localPosition = new Vector3(numberOption.transform.localPosition.x, -7.85f - 0.5f * m_AddedRowCount, numberOption.transform.localPosition.z);
                    numberOption.Title = title;
                    numberOption.Value = value;
                    numberOption.ValidRange.min = minValue;
                    numberOption.ValidRange.max = maxValue;
                    numberOption.Increment = increments;
                    string text = "";
                    TranslationControllerGetStringPatch.Prefix(numberOption.Title, ref text);
                    numberOption.TitleText.Text = text;
                    numberOption.gameObject.AddComponent<OptionBehaviour>();
                }
                _AddedRows.Add(numberOption);
                return numberOption;
            }

            /// <summary>
            /// A toggle row's check mark is on only for a stored byte of exactly 1; any other byte
            /// shows as off.
            /// </summary>
            public static OptionBehaviour AddToggleOption(ref GameOptionsMenu __instance, StringNames title, int value)
            {
                m_AddedRowCount++;
                ToggleOption toggleOption = UnityEngine.Object.Instantiate(__instance.GetComponentsInChildren<ToggleOption>(true).ToList<ToggleOption>().Where(x => x.Title == (StringNames)275).First<ToggleOption>(), __instance.transform);
                bool templateActive = toggleOption.gameObject.activeSelf;
                if (toggleOption != null)
                {
                    toggleOption.OnValueChanged = (Il2CppSystem.Action<OptionBehaviour>)new System.Action<OptionBehaviour>(OnValueChanged);
                    toggleOption.transform.localPosition = new Vector3(toggleOption.transform.localPosition.x, -7.85f - 0.5f * m_AddedRowCount, toggleOption.transform.localPosition.z);
                    toggleOption.Title = title;
                    toggleOption.CheckMark.enabled = value == 1;
                    string text = "";
                    TranslationControllerGetStringPatch.Prefix(toggleOption.Title, ref text);
                    toggleOption.TitleText.Text = text;
                    toggleOption.gameObject.AddComponent<OptionBehaviour>();

                    // As in AddHeader, an inactive clone is shown with its PassiveButton disabled.
                    if (!templateActive)
                    {
                        toggleOption.GetComponentInChildren<PassiveButton>().enabled = false;
                        toggleOption.gameObject.SetActive(true);
                    }
                }
                _AddedRows.Add(toggleOption);
                return toggleOption;
            }
        }

        [HarmonyPatch(typeof(GameSettingMenu), nameof(GameSettingMenu.OnEnable))]
        private static class GameSettingMenuOnEnablePatch
        {
            /// <summary>
            /// HideForOnline is replaced with an empty array before the game's OnEnable runs, so no
            /// transform is listed there.
            /// </summary>
            private static void Prefix(ref GameSettingMenu __instance)
            {
                __instance.HideForOnline = new Transform[0];
            }
        }

        [HarmonyPatch(typeof(NumberOption), nameof(NumberOption.OnEnable))]
        private static class NumberOptionOnEnablePatch
        {
            /// <summary>
            /// For the add-on's own entries, the game's OnEnable is skipped so it cannot overwrite
            /// the row. Title, handler and stored value are set again each time the row is enabled.
            /// </summary>
            private static bool Prefix(ref NumberOption __instance)
            {
                // Rows are matched by Title against option ids. A game row whose Title matches no
                // option id runs the game's OnEnable unchanged.
                for (int i = 0; i < OptionTables.optionRows.Length; i++)
                    if ((int)__instance.Title == (int)OptionTables.optionRows[i]._Option)
                    {
                        string text = "";
                        TranslationControllerGetStringPatch.Prefix(__instance.Title, ref text);
                        __instance.TitleText.Text = text;
                        __instance.OnValueChanged = (Il2CppSystem.Action<OptionBehaviour>)new System.Action<OptionBehaviour>(GameOptionsMenuStartPatch.OnValueChanged);
                        // The shown value comes from the stored byte, so a row enabled after
                        // option data was read shows that data.
                        __instance.Value = OptionTables.optionRows[i].m_Value;
                        __instance.enabled = true;
                        return false;
                    }
                return true;
            }
        }

        [HarmonyPatch(typeof(ToggleOption), nameof(ToggleOption.OnEnable))]
        private static class ToggleOptionOnEnablePatch
        {
            /// <summary>
            /// Option rows get their title, their check mark (on for a stored 1) and the
            /// OnValueChanged handler back. Page headers, matched by page id, get only their
            /// coloured title back and keep the no-op handler from AddHeader. Any other toggle runs
            /// the game's code.
            /// </summary>
            private static bool Prefix(ref ToggleOption __instance)
            {
                for (int i = 0; i < OptionTables.optionRows.Length; i++)
                    if ((int)__instance.Title == (int)OptionTables.optionRows[i]._Option)
                    {
                        string text = "";
                        TranslationControllerGetStringPatch.Prefix(__instance.Title, ref text);
                        __instance.TitleText.Text = text;
                        __instance.CheckMark.enabled = OptionTables.optionRows[i].m_Value == 1;
                        __instance.OnValueChanged = (Il2CppSystem.Action<OptionBehaviour>)new System.Action<OptionBehaviour>(GameOptionsMenuStartPatch.OnValueChanged);
                        __instance.enabled = true;
                        return false;
                    }
                for (int i = 0; i < OptionTables.m_Pages.Length; i++)
                    if ((int)__instance.Title == (int)OptionTables.m_Pages[i].m_PageId)
                    {
                        __instance.TitleText.Text = string.Format("[{0}]{1}[FFFFFFFF]", OptionTables.m_Pages[i]._HexColor, OptionTables.m_Pages[i].m_PageId.ToString());
                        return false;
                    }
                return true;
            }
        }

        [HarmonyPatch(typeof(IGDMNKLDEPI), nameof(IGDMNKLDEPI.PGDIEOCAHEK))]
        private static class GameOptionsDataToHudStringPatch
        {
            private static void Prefix()
            {
                // Looks up the GameSettings text once, shrinks it to scale 0.6 and rebuilds its
                // mesh; later calls skip this because the field is already set.
                if (!VersionShowerPatches.m_ReactorPresent && gameSettingsText == null)
                {
                    GameObject gameSettings = GameObject.Find("GameSettings");
                    if (gameSettings != null)
                    {
                        gameSettingsText = gameSettings.GetComponent<TextRenderer>();
                        gameSettingsText.scale = 0.6f;
                        gameSettingsText.RefreshMesh();
                    }
                }
            }

            /// <summary>
            /// Replaces the game's settings text with the page chosen by OptionTables.currentPage.
            /// Every page starts with a coloured title line showing currentPage/_MaxPage, and page
            /// 0 keeps the game's own text under it.
            /// </summary>
            private static void Postfix(ref string __result)
            {
                StringBuilder sb;
                if (OptionTables.currentPage == 0)
                {
                    sb = new StringBuilder();
                    sb.AppendLine($"[FFA500FF]内鬼小镇({OptionTables.currentPage}/{OptionTables._MaxPage})[FFFFFFFF]");
                    sb.AppendLine(__result);
                }
                else if (OptionTables.currentPage == 1)
                {
                    // Page 1 is a summary. On role pages, each row whose _Title starts with "%"
                    // prints its byte as a chance and the next table row's byte as the maximum, so
                    // a 50 followed by a row holding 2 prints 50% and 2. This relies on each such
                    // row coming directly before its count row.
                    sb = new StringBuilder();
                    sb.AppendLine($"[FFA500FF]内鬼小镇({OptionTables.currentPage}/{OptionTables._MaxPage})[FFFFFFFF]");
                    sb.AppendLine();
                    sb.AppendLine($"职业:");
                    for (int i = 0; i < OptionTables.m_Pages.Length; i++)
                        if (!OptionTables.m_Pages[i].hasNoOptions && !OptionTables.m_Pages[i]._IsModifierPage)
                            for (int j = 0; j < OptionTables.optionRows.Length; j++)
                                if (OptionTables.optionRows[j]._PageId == OptionTables.m_Pages[i].m_PageId && OptionTables.optionRows[j]._Title.StartsWith("%"))
                                    sb.AppendLine($"[{OptionTables.m_Pages[i]._HexColor}]{OptionTables.m_Pages[i].m_PageId}[FFFFFFFF]: " + $"{OptionTables.optionRows[j].m_Value}% (最多: {OptionTables.optionRows[j + 1].m_Value})");
                    sb.AppendLine();
                    sb.AppendLine($"额外项:");
                    // For each modifier, the row holding its _ChanceOption gives the chance, and
                    // the row after it counts as on only when its byte is exactly 1.
                    for (int i = 0; i < OptionTables._Modifiers.Length; i++)
                        for (int j = 0; j < OptionTables.optionRows.Length; j++)
                            if (OptionTables.optionRows[j]._Option == OptionTables._Modifiers[i]._ChanceOption)
                            {
                                string text = OptionTables.optionRows[j + 1].m_Value == 1 ? "开" : "关";
                                sb.AppendLine("[" + OptionTables._Modifiers[i].m_HexColor + "]" + OptionTables._Modifiers[i].label + "[FFFFFFFF]: " + $"{text} ({OptionTables.optionRows[j].m_Value}%)");
                            }
                }
                else
                {
                    sb = new StringBuilder();
                    sb.AppendLine($"[FFA500FF]内鬼小镇({OptionTables.currentPage}/{OptionTables._MaxPage})[FFFFFFFF]");
                    // Later pages list only the roles whose pageNumber equals the current page
                    // number.
                    for (int i = 0; i < OptionTables.m_Pages.Length; i++)
                        if (OptionTables.m_Pages[i].pageNumber == OptionTables.currentPage)
                        {
                            sb.AppendLine();
                            sb.AppendLine($"[{OptionTables.m_Pages[i]._HexColor}]{OptionTables.m_Pages[i].m_PageId.ToString()}[FFFFFFFF]");
                            // Each row on the page prints by kind: a toggle as one of two words
                            // depending on whether its byte is 1, a timer with a unit suffix, a
                            // percentage with %, and any other kind as the bare number.
                            for (int j = 0; j < OptionTables.optionRows.Length; j++)
                                if (OptionTables.optionRows[j]._PageId == OptionTables.m_Pages[i].m_PageId)
                                    if (OptionTables.optionRows[j].m_Kind == OptionKind.TOGGLE)
                                    {
                                        string text = OptionTables.optionRows[j].m_Value == 1 ? "开" : "关";
                                        sb.AppendLine(OptionTables.optionRows[j]._Title + ": " + text);
                                    }
                                    else if (OptionTables.optionRows[j].m_Kind == OptionKind.TIMER)
                                        sb.AppendLine($"{OptionTables.optionRows[j]._Title}: {OptionTables.optionRows[j].m_Value}秒");
                                    else if (OptionTables.optionRows[j].m_Kind == OptionKind.PERCENTAGE)
                                        sb.AppendLine($"{OptionTables.optionRows[j]._Title}: {OptionTables.optionRows[j].m_Value}%");
                                    else
                                        sb.AppendLine($"{OptionTables.optionRows[j]._Title}: {OptionTables.optionRows[j].m_Value}");
                        }
                }
                // The built text fully replaces the game's result; only page 0 carries the
                // original text inside it.
                __result = sb.ToString();
            }
        }

        [HarmonyPatch(typeof(IGDMNKLDEPI), nameof(IGDMNKLDEPI.BBEAAOOCKOP), new Type[] { typeof(BinaryReader) })]
        private static class GameOptionsDataDeserializeBinaryReaderPatch
        {
            // Runs after the game has read its own options from the reader, then takes one byte
            // per table row in table order, matching what the serialize postfix writes. A byte
            // that cannot be read leaves that row's value unchanged, and the loop still tries
            // every remaining row.
            private static void Postfix([HarmonyArgument(0)] BinaryReader reader)
            {
                for (int i = 0; i < OptionTables.optionRows.Length; i++)
                {
                    try
                    {
                        OptionTables.optionRows[i].m_Value = reader.ReadByte();
                    }
                    catch
                    {
                    }
                }
                // Each bound menu row then shows the new value. The check is on the exact type,
                // and a binding whose row is null is skipped.
                for (int i = 0; i < _RowBindings.Count; i++)
                {
                    if (_RowBindings[i].optionRow != null)
                    {
                        if (_RowBindings[i].optionRow.GetType() == typeof(NumberOption))
                            ((NumberOption)_RowBindings[i].optionRow).Value = OptionTables.GetValueFromReference(_RowBindings[i].m_OptionReference);
                        else if (_RowBindings[i].optionRow.GetType() == typeof(ToggleOption))
                            ((ToggleOption)_RowBindings[i].optionRow).CheckMark.enabled = OptionTables.GetValueFromReference(_RowBindings[i].m_OptionReference) == 1;
                    }
                }
            }
        }

        [HarmonyPatch(typeof(IGDMNKLDEPI), nameof(IGDMNKLDEPI.BBEAAOOCKOP), new Type[] { typeof(MessageReader) })]
        private static class GameOptionsDataDeserializeMessageReaderPatch
        {
            // Reads the same one byte per row in the same order as the BinaryReader form, but does
            // not touch the menu rows.
            private static void Postfix([HarmonyArgument(0)] MessageReader reader)
            {
                for (int i = 0; i < OptionTables.optionRows.Length; i++)
                {
                    try
                    {
                        OptionTables.optionRows[i].m_Value = reader.ReadByte();
                    }
                    catch
                    {
                    }
                }
            }
        }

        [HarmonyPatch(typeof(IGDMNKLDEPI), nameof(IGDMNKLDEPI.BKHEOGPCJNC), new Type[] { typeof(BinaryWriter), typeof(byte) })]
        private static class GameOptionsDataSerializePatch
        {
            // Appends one byte per table row after the game's own data. Readers take them back by
            // position, so adding, removing or reordering rows changes the layout both sides must
            // share; a table of 60 rows adds 60 bytes.
            private static void Postfix([HarmonyArgument(0)] BinaryWriter writer)
            {
                for (int i = 0; i < OptionTables.optionRows.Length; i++)
                    writer.Write(OptionTables.optionRows[i].m_Value);
            }
        }
    }
}
