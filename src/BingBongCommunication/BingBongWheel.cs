using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BingBongCommunication
{
    // The vanilla emote wheel, copied, with line text inside each slice icon,
    // the paging arrows, and a centre readout of the hovered line (or the page
    // number). Built once as a copy of the vanilla wheel with its own component
    // removed.
    internal sealed class BingBongWheel
    {
        private const int SlicesPerPage = 8;
        private const float DeadZone = 40f;

        internal static bool IsOpen { get; private set; }

        // Every line in order, split into wheel-sized pages.
        private int PageCount => Mathf.Max(1, (lines.Length + SlicesPerPage - 1) / SlicesPerPage);

        // The response index under the cursor, or -1.
        internal int Hovered => hovered >= 0 ? responseIndices[hovered] : -1;

        // Returns false when the vanilla wheel isn't available yet.
        internal bool Open(int[] newIndices, string[] newLines)
        {
            if (!EnsureBuilt())
            {
                return false;
            }

            responseIndices = newIndices;
            lines = newLines;

            // Otherwise the previous page is kept, clamped in case the new list has fewer pages.
            page = PluginConfig.Reopen.Value == ReopenPage.FirstPage ? 0
                : Mathf.Clamp(page, 0, PageCount - 1);
            hovered = -1;
            root.SetActive(true);
            IsOpen = true;
            Refresh();
            return true;
        }

        internal void Close()
        {
            IsOpen = false;
            hovered = -1;
            if (root != null)
            {
                root.SetActive(false);
            }
            if (EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(null);
            }
        }

        // Pages forward (+1) or back (-1); clamped at both ends.
        internal void Tab(int delta)
        {
            int next = Mathf.Clamp(page + delta, 0, PageCount - 1);
            if (next == page)
            {
                return;
            }
            page = next;
            hovered = -1;
            Refresh();
        }

        // Refreshes the hovered line from the mouse position: outside a dead
        // zone, the slice whose direction is closest to the cursor's, when it holds a line.
        internal void UpdateHover()
        {
            if (root == null)
            {
                return;
            }

            Camera cam = EventCamera(out Canvas canvas);
            Vector2 center = RectTransformUtility.WorldToScreenPoint(cam, root.transform.position);
            Vector2 mouse = InputCompat.MousePosition();

            int slice = -1;
            // The dead zone is scaled by the canvas, so it is 40 designer pixels at any
            // resolution.
            if ((mouse - center).magnitude >= DeadZone * canvas.scaleFactor) // dead zone in designer pixels
            {
                float best = float.MaxValue;
                for (int i = 0; i < slices.Length; i++)
                {
                    float error = Vector2.Angle(mouse - center, Direction(slices[i]));
                    if (error < best)
                    {
                        best = error;
                        slice = i;
                    }
                }
                // Slices past the last line are disabled in Refresh, so they can never be
                // hovered.
                if (!slices[slice].button.interactable)
                {
                    slice = -1; // past the end of the current page
                }
            }

            // Example: page 2, slice 3 gives line 2 * 8 + 3 = 19.
            int newHovered = slice < 0 ? -1 : page * SlicesPerPage + slice;
            if (newHovered == hovered)
            {
                return;
            }
            hovered = newHovered;

            // Keep the selection in sync, and clear it when nothing is hovered.
            if (EventSystem.current != null)
            {
                // Only changes of hover reach here, so the selection is not rewritten every frame.
                EventSystem.current.SetSelectedGameObject(slice < 0 ? null : slices[slice].button.gameObject);
            }
            UpdateCenterText();
        }

        // 1 over the next arrow, -1 over the previous one, 0 elsewhere.
        internal int ArrowUnderMouse()
        {
            if (root == null)
            {
                return 0;
            }

            Camera cam = EventCamera(out _);
            Vector2 mouse = InputCompat.MousePosition();
            if (nextArrow.activeInHierarchy && RectTransformUtility.RectangleContainsScreenPoint((RectTransform)nextArrow.transform, mouse, cam))
            {
                return 1;
            }
            if (prevArrow.activeInHierarchy && RectTransformUtility.RectangleContainsScreenPoint((RectTransform)prevArrow.transform, mouse, cam))
            {
                return -1;
            }
            return 0;
        }

        private Camera EventCamera(out Canvas canvas)
        {
            // Screen-space overlay canvases take a null camera for RectTransformUtility; other
            // modes use their world camera.
            canvas = root.GetComponentInParent<Canvas>().rootCanvas;
            return canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera;
        }

        // Page contents onto the (reused) slices; the panel stays as built.
        private void Refresh()
        {
            for (int i = 0; i < slices.Length; i++)
            {
                // Slices are reused across pages; the index assumes eight slices, matching
                // SlicesPerPage.
                int line = page * SlicesPerPage + i;
                bool active = line < lines.Length;
                Slice slice = slices[i];
                slice.button.interactable = active;
                slice.label.text = active ? lines[line] : "";
            }

            // Dim the next arrow and show "No page" on the last page; hide the
            // previous arrow on the first.
            bool hasNext = page + 1 < PageCount;
            nextArrowGroup.alpha = hasNext ? 1f : 0.25f;
            noPageLabel.SetActive(!hasNext);
            prevArrow.SetActive(page > 0);

            if (EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(null);
            }
            UpdateCenterText();
        }

        private void UpdateCenterText()
        {
            centerText.text = hovered >= 0 ? lines[hovered] : $"{page + 1} / {PageCount}";
        }

        // --- Construction ---

        private bool EnsureBuilt()
        {
            if (root != null)
            {
                return true;
            }

            GUIManager gui = GUIManager.instance;
            if (gui == null || gui.emoteWheel == null)
            {
                return false;
            }

            EmoteWheel wheel = gui.emoteWheel.GetComponent<EmoteWheel>();
            if (wheel == null)
            {
                Plugin.Log.LogError("Vanilla emote wheel not found; cannot build the BingBong wheel.");
                return false;
            }

            // A copy is taken so the vanilla emote wheel stays untouched.
            GameObject go = UnityEngine.Object.Instantiate(wheel.gameObject, wheel.transform.parent);
            go.SetActive(false);
            go.name = "BingBongWheel";
            EmoteWheel vanilla = go.GetComponent<EmoteWheel>();

            // First, reuse the name readout and the paging arrows
            centerText = vanilla.selectedEmoteName;
            centerText.text = "";
            nextArrow = vanilla.nextButton.gameObject;
            prevArrow = vanilla.prevButton.gameObject;
            vanilla.nextButton.enabled = false; // their vanilla handlers stay off
            vanilla.prevButton.enabled = false;
            nextArrow.SetActive(true);
            // Fading needs a CanvasGroup; an existing one is reused rather than added twice.
            if (!nextArrow.TryGetComponent(out nextArrowGroup))
            {
                nextArrowGroup = nextArrow.AddComponent<CanvasGroup>();
            }
            noPageLabel = CreateNoPageLabel(nextArrow.transform, centerText);

            // Then take over the vanilla slices
            EmoteWheelSlice[] emoteSlices = vanilla.slices;
            slices = new Slice[emoteSlices.Length];
            for (int i = 0; i < emoteSlices.Length; i++)
            {
                EmoteWheelSlice vanillaSlice = emoteSlices[i];
                slices[i] = new Slice
                {
                    transform = vanillaSlice.transform,
                    button = vanillaSlice.button,
                    image = vanillaSlice.image,
                    label = CreateLabel(vanillaSlice.image, centerText),
                };
                // DestroyImmediate, not Destroy, so the vanilla components are already gone when
                // the wheel is next activated and cannot run their own logic.
                UnityEngine.Object.DestroyImmediate(vanillaSlice);
            }
            UnityEngine.Object.DestroyImmediate(vanilla);

            root = go;

            // Rank the slices counter-clockwise from the top: 0 top, 2 left, 4 bottom, 6 right.
            Array.Sort(slices, (a, b) => CcwKey(a).CompareTo(CcwKey(b)));

            return true;
        }

        // Counter-clockwise angle from the top, shifted half a slice so the top slice comes first
        private float CcwKey(Slice slice) => (Vector2.SignedAngle(Vector2.up, Direction(slice)) + 360f + 22.5f) % 360f;

        // Slice direction off the wheel's centre, in the root's local space.
        private Vector2 Direction(Slice slice) => root.transform.InverseTransformPoint(slice.label.transform.position);

        // Shown in the middle of the next arrow on the last page.
        private static GameObject CreateNoPageLabel(Transform arrow, TextMeshProUGUI fontSource)
        {
            var go = new GameObject("NoPage", typeof(RectTransform));
            go.transform.SetParent(arrow, false);
            var rect = (RectTransform)go.transform;
            rect.anchorMin = new Vector2(0.5f, 0.5f);
            rect.anchorMax = new Vector2(0.5f, 0.5f);
            rect.pivot = new Vector2(0.5f, 0.5f);
            rect.anchoredPosition = Vector2.zero;
            rect.sizeDelta = new Vector2(120f, 40f);

            go.AddComponent<CanvasGroup>().ignoreParentGroups = true; // stays bright on the dimmed arrow
            var text = go.AddComponent<TextMeshProUGUI>();
            text.text = "No page";
            text.font = fontSource.font;
            text.fontSharedMaterial = fontSource.fontSharedMaterial;
            text.color = Color.white;
            text.alignment = TextAlignmentOptions.Center;
            text.textWrappingMode = TextWrappingModes.NoWrap;
            text.enableAutoSizing = true;
            text.fontSizeMin = 12f;
            text.fontSizeMax = 24f;
            text.raycastTarget = false;
            go.SetActive(false);
            return go;
        }

        private static TextMeshProUGUI CreateLabel(Image icon, TextMeshProUGUI fontSource)
        {
            // The emote icon is hidden so only the line text shows on the slice.
            icon.enabled = false;

            var textGo = new GameObject("Line", typeof(RectTransform));
            textGo.transform.SetParent(icon.transform, false);
            var rect = (RectTransform)textGo.transform;
            rect.anchorMin = new Vector2(0.5f, 0.5f);
            rect.anchorMax = new Vector2(0.5f, 0.5f);
            rect.pivot = new Vector2(0.5f, 0.5f);
            rect.anchoredPosition = Vector2.zero;
            // wide and two lines tall, centered in the icon; slices may overlap
            rect.sizeDelta = new Vector2(150f, 90f);

            var label = textGo.AddComponent<TextMeshProUGUI>();
            label.font = fontSource.font;
            label.fontSharedMaterial = fontSource.fontSharedMaterial;
            label.color = Color.white;
            label.alignment = TextAlignmentOptions.Center;
            label.textWrappingMode = TextWrappingModes.Normal;
            label.enableAutoSizing = true;
            label.fontSizeMin = 14f;
            label.fontSizeMax = 28f;
            label.raycastTarget = false;
            return label;
        }

        // --- State ---

        // One slice per vanilla emote slice, ordered counter-clockwise from the top.
        private sealed class Slice
        {
            internal Transform transform;
            internal Button button;
            internal Image image;
            internal TextMeshProUGUI label;
        }

        private int[] responseIndices = Array.Empty<int>();
        private string[] lines = Array.Empty<string>();
        private GameObject root;
        private Slice[] slices;
        private TextMeshProUGUI centerText;
        private GameObject nextArrow;
        private GameObject prevArrow;
        private CanvasGroup nextArrowGroup;
        private GameObject noPageLabel;
        private int page;
        private int hovered = -1;
    }
}
