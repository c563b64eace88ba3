/*
 * Harmony patches that add a comfort tab to the build menu, mark comfort pieces within 10 m on
 * their buttons, and add comfort notes to piece info. The Awake prefix copies the last tab button
 * and registers it, passing success through __state to the postfix, which adds the
 * ComfortPieceList. Both go at the end, so the new tab and its list are the last entries. The
 * Hud.Update postfix refreshes NearbyState at most once a second, and when that result changes it
 * asks BuildUi to rebuild the buttons. The checks are then coloured in the UpdatePieceButtons
 * postfix. Hover notes are cached per piece and dropped when NearbyState.Version moves.
 */
using System.Collections.Generic;
using HarmonyLib;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ComfortHelper
{
    /// <summary>
    /// Where you stand, and a tab that sorts by comfort.
    /// </summary>
    [HarmonyPatch]
    internal static class ComfortTabPatches
    {
        /// <summary>
        /// Adds the tab to the build menu by copying the last one.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch(typeof(BuildUi), "Awake")]
        private static void BeforeAwake(BuildUi __instance, out bool __state)
        {
            // Starts false so the postfix adds no list when the tab wasn't made.
            __state = false;
            if (!ComfortHelperPlugin.ComfortTab.Value)
            {
                return;
            }

            RectTransform container = TabContainerRef(__instance);
            TabHandler tabHandler = TabHandlerRef(__instance);
            // Two tabs are needed to copy the last one and measure the spacing. A count mismatch
            // means the handler's tabs don't pair one-to-one with the children, and an added tab
            // would not line up.
            if (container == null || tabHandler == null
                || container.childCount < 2
                || tabHandler.m_tabs.Count != container.childCount)
            {
                ComfortHelperPlugin.Log.LogWarning("Build menu tabs have an unexpected layout; the Comfort tab is disabled.");
                return;
            }

            RectTransform original = (RectTransform)container.GetChild(container.childCount - 1);
            RectTransform previous = (RectTransform)container.GetChild(container.childCount - 2);

            // Instantiating into the container makes the copy its last child.
            RectTransform tab = Object.Instantiate(original, container);
            tab.name = "ComfortHelper_ComfortTab";
            LayoutGroup layout = container.GetComponent<LayoutGroup>();
            if (layout == null)
            {
                // Without a layout group, the copy is stepped on by the gap between the last two
                // tabs: previous at x 100 and original at 220 puts the copy at 340.
                tab.anchoredPosition = original.anchoredPosition + (original.anchoredPosition - previous.anchoredPosition);
            }

            // Passing true reaches inactive children as well.
            foreach (TMP_Text text in tab.GetComponentsInChildren<TMP_Text>(true))
            {
                text.text = ComfortHelperPlugin.TabName.Value;
            }

            // Drop the click handlers the copy brought along.
            Button button = tab.GetComponent<Button>();
            // A fresh event also drops persistent listeners, which RemoveAllListeners would keep.
            button.onClick = new Button.ButtonClickedEvent();

            // This runs before the original Awake, so the game's own setup sees the new tab along
            // with the rest.
            tabHandler.m_tabs.Add(new TabHandler.Tab { m_button = button });
            __state = true;
        }

        /// <summary>
        /// The new tab's pieces: every comfort piece you know, by what it counts for.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(typeof(BuildUi), "Awake")]
        private static void AfterAwake(BuildUi __instance, bool __state)
        {
            // Harmony hands the prefix's __state to this postfix for the same call.
            if (__state)
            {
                // Appended last, like the tab the prefix added.
                PieceListsRef(__instance).Add(new ComfortPieceList(ComfortHelperPlugin.TabName.Value));
            }
        }

        private static readonly AccessTools.FieldRef<BuildUi, RectTransform> TabContainerRef =
            AccessTools.FieldRefAccess<BuildUi, RectTransform>("m_tabContainer");

        private static readonly AccessTools.FieldRef<BuildUi, TabHandler> TabHandlerRef =
            AccessTools.FieldRefAccess<BuildUi, TabHandler>("m_tabHandler");

        private static readonly AccessTools.FieldRef<BuildUi, List<IPieceList>> PieceListsRef =
            AccessTools.FieldRefAccess<BuildUi, List<IPieceList>>("m_pieceLists");

        private static readonly AccessTools.FieldRef<BuildUi, int> AvailablePieceCountRef =
            AccessTools.FieldRefAccess<BuildUi, int>("m_availablePieceCount");
        private static readonly AccessTools.FieldRef<BuildUi, int> CurrentPieceListRef =
            AccessTools.FieldRefAccess<BuildUi, int>("m_currentPieceList");

        private static bool ComfortTabShown(BuildUi buildUi)
        {
            List<IPieceList> lists = PieceListsRef(buildUi);
            int current = CurrentPieceListRef(buildUi);
            // The stored index is checked against the list's bounds before it is used, so an index
            // outside the list counts as not showing.
            return current >= 0 && current < lists.Count && lists[current] is ComfortPieceList;
        }

        private static readonly AccessTools.FieldRef<BuildUi, List<BuildUiPieceButton>> PieceButtonsRef =
            AccessTools.FieldRefAccess<BuildUi, List<BuildUiPieceButton>>("m_pieceButtons");

        private static readonly Color Green = new Color(0.45f, 0.95f, 0.45f);
        private static readonly Color Grey = new Color(0.62f, 0.62f, 0.62f);

        /// <summary>
        /// A check on the comfort pieces that are within range: green for the ones that
        /// count here, grey for the rest.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(typeof(BuildUi), "UpdatePieceButtons")]
        private static void AfterUpdatePieceButtons(BuildUi __instance)
        {
            Player player = Player.m_localPlayer;
            // The comfort tab is where they matter; an option shows them in every tab.
            bool here = player != null && (ComfortTabShown(__instance) || ComfortHelperPlugin.ChecksInAllTabs.Value);
            // Forced past the one-second throttle so the checks match this redraw.
            if (here)
            {
                NearbyState.Update(player, true);
            }

            foreach (BuildUiPieceButton button in PieceButtonsRef(__instance))
            {
                Piece piece = button.Piece;
                // A check needs the option or the comfort tab, a piece that gives comfort, and a
                // piece of that name within the radius.
                bool showCheck = here && piece != null && piece.m_comfort > 0 && NearbyState.IsHere(piece);
                // Found by name, so a marker made on an earlier redraw is reused.
                Transform marker = button.transform.Find(CheckName);
                if (marker == null)
                {
                    if (!showCheck)
                    {
                        // Buttons that never need a check never get a marker.
                        continue;
                    }

                    marker = CreateCheck(button.transform);
                }

                // Existing markers are hidden instead of destroyed when their piece stops
                // qualifying.
                marker.gameObject.SetActive(showCheck);
                if (showCheck)
                {
                    // Grey means the piece is in range but another piece is the one counted for
                    // its group. Ungrouped pieces are keyed by their own name, so in range they
                    // are always green.
                    Color colour = NearbyState.Counts(piece) ? Green : Grey;
                    foreach (Image bar in marker.GetComponentsInChildren<Image>(true))
                    {
                        bar.color = colour;
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes what's nearby while the checks are shown, and has the buttons
        /// redrawn when what counts changed.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(typeof(Hud), "Update")]
        private static void AfterHudUpdate()
        {
            BuildUi buildUi = Hud.instance != null ? Hud.instance.m_buildUi : null;
            Player player = Player.m_localPlayer;
            // Nothing runs while the build menu isn't active.
            if (buildUi == null || player == null || !buildUi.isActiveAndEnabled)
            {
                return;
            }

            if (!ComfortTabShown(buildUi) && !ComfortHelperPlugin.ChecksInAllTabs.Value)
            {
                return;
            }

            // Throttled refresh; it returns true only when the names in range or the pieces
            // counting differ from last time.
            if (NearbyState.Update(player))
            {
                // Writing -1 into BuildUi's stored piece count is the way these patches ask for
                // the buttons to be rebuilt, which recolours the checks.
                AvailablePieceCountRef(buildUi) = -1;
            }
        }

        private const string CheckName = "ComfortHelperCheck";

        /// <summary>
        /// A check mark for the corner of a piece button, built from two coloured
        /// bars rather than shipped as an image.
        /// </summary>
        private static Transform CreateCheck(Transform button)
        {
            GameObject mark = new GameObject(CheckName, typeof(RectTransform));
            RectTransform rect = (RectTransform)mark.transform;
            rect.SetParent(button, false);
            // Anchor and pivot both sit at the top-right corner, so the 18 by 16 mark sits 3 units
            // in from that corner.
            rect.anchorMax = rect.anchorMin = new Vector2(1f, 1f);
            rect.pivot = new Vector2(1f, 1f);
            rect.anchoredPosition = new Vector2(-3f, -3f);
            rect.sizeDelta = new Vector2(18f, 16f);
            // Last sibling draws over the icon.
            rect.SetAsLastSibling();

            // A check drawn as two bars: a short one and a longer one tilted the other way.
            Bar(rect, new Vector2(5f, 6f), new Vector2(9f, 4f), -45f);
            // The longer bar is tilted +50 degrees, the opposite way to the short one, and placed
            // to its right, forming the check.
            Bar(rect, new Vector2(11f, 8f), new Vector2(15f, 4f), 50f);

            // Starts hidden; the caller's SetActive shows it when needed.
            mark.SetActive(false);
            return rect;
        }

        /// <summary>
        /// A bar with a dark outline so it reads against any icon.
        /// </summary>
        private static void Bar(RectTransform parent, Vector2 center, Vector2 size, float angle)
        {
            GameObject bar = new GameObject("bar", typeof(RectTransform), typeof(Image), typeof(Outline));
            RectTransform rect = (RectTransform)bar.transform;
            rect.SetParent(parent, false);
            // Anchored at the bottom-left, so center is measured from that corner of the mark.
            rect.anchorMin = rect.anchorMax = Vector2.zero;
            rect.pivot = new Vector2(0.5f, 0.5f);
            rect.anchoredPosition = center;
            rect.sizeDelta = size;
            rect.localRotation = Quaternion.Euler(0f, 0f, angle);

            // Turning raycasts off keeps the bar from taking clicks meant for the button.
            bar.GetComponent<Image>().raycastTarget = false;
            Outline outline = bar.GetComponent<Outline>();
            outline.effectColor = new Color(0f, 0f, 0f, 0.85f);
            // The outline is offset one unit right and one unit down.
            outline.effectDistance = new Vector2(1f, -1f);
        }

        private static readonly Dictionary<string, string> s_hoverTexts = new Dictionary<string, string>();
        /// <summary>
        /// -1 never equals Version, which starts at 0, so the first call clears and syncs the
        /// cache.
        /// </summary>
        private static int s_hoverVersion = -1;

        /// <summary>
        /// The piece info with the comfort notes on it.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(typeof(Hud), "SetupPieceInfo")]
        private static void AfterSetupPieceInfo(Hud __instance, Piece piece)
        {
            Player player = Player.m_localPlayer;
            // Only comfort pieces get notes, and only with the option on and a player loaded.
            if (!ComfortHelperPlugin.HoverInfo.Value || piece == null || piece.m_comfort <= 0
                || player == null)
            {
                return;
            }

            // What counts around here has to be what the lines are about, including
            // the very first time the bar comes up.
            NearbyState.Update(player);
            // Any change in what counts nearby makes every cached line stale.
            if (s_hoverVersion != NearbyState.Version)
            {
                s_hoverTexts.Clear();
                s_hoverVersion = NearbyState.Version;
            }

            // Kept per piece until what counts nearby changes.
            if (!s_hoverTexts.TryGetValue(piece.m_name, out string text))
            {
                // Keyed by piece name, matching how NearbyState tells pieces apart.
                s_hoverTexts[piece.m_name] = text = HoverText(piece);
            }

            // Appended after the game has set the description, so the notes follow its text.
            __instance.m_pieceDescription.text += text;
        }

        private static string HoverText(Piece piece)
        {
            Localization localization = Localization.instance;

            string text = string.Format("\n\n<color=#ffb347>Comfort +{0}</color> ", piece.m_comfort);
            text += piece.m_comfortGroup == Piece.ComfortGroup.None
                ? "(counts once, next to everything else)"
                : "(" + ComfortGroups.Name(piece.m_comfortGroup) + ": only the best one nearby counts)";

            // For ungrouped pieces the group key is the piece's own name, so this is either null
            // or a piece of the same name.
            Piece here = NearbyState.Counting(piece);
            if (here == null)
            {
                text += string.Format("\nNothing like it within 10 m: <color=#7CFC7C>+{0} here</color>.", piece.m_comfort);
            }
            else if (here.m_name == piece.m_name)
            {
                text += "\n<color=#7CFC7C>Already counts here.</color>";
            }
            else if (piece.m_comfort > here.GetComfort())
            {
                // With a piece of comfort 1 counting and this one at 2, the line reads "+1 more".
                text += string.Format("\n{0} counts here now: <color=#7CFC7C>+{1} more</color> with this one.",
                    localization.Localize(here.m_name), piece.m_comfort - here.GetComfort());
            }
            else
            {
                // Equal or lower comfort than the counted piece adds nothing.
                text += "\n" + localization.Localize(here.m_name) + " already counts here; this one adds nothing.";
            }
            return text;
        }
    }
}
