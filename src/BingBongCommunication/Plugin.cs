/*
 * Sets up the mod. Awake binds the config entries, applies the Harmony patches in Patches, and
 * creates a hidden, scene-persistent object that carries BingBongController. While the
 * controller's Instance is set, the patches forward the game's drop, slot-equip and item-use calls
 * to it, and the drop and equip handlers can cancel the game's own method. The HUD's wheelActive
 * flag is forced on while BingBongWheel.IsOpen. Toast draws a short-lived red caption on its own
 * overlay canvas and borrows the emote wheel's font for it.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;

namespace BingBongCommunication
{
    // ---------------------------------------------------------------- config

    internal enum ReopenPage
    {
        FirstPage = 0,
        LastOpenedPage = 1,
    }

    internal static class PluginConfig
    {
        internal static ConfigEntry<KeyCode> WheelKey;
        internal static ConfigEntry<ReopenPage> Reopen;
        internal static ConfigEntry<float> DestroyDelay;
        internal static ConfigEntry<string> PrefabName;
        internal static ConfigEntry<bool> DebugLogging;

        /// <summary>
        /// This must run before any field here is read, because every entry is null until then.
        /// Each Bind reads the saved value from the config file, or writes the default shown here
        /// when the key is absent.
        /// </summary>
        internal static void Init(ConfigFile cfg)
        {
            WheelKey = cfg.Bind("General", "WheelKey", KeyCode.T,
                "Hold to take out a BingBong and open the line wheel. Release to make it say the hovered line. While holding: right click = next page, left click = previous page.");
            Reopen = cfg.Bind("General", "Reopen", ReopenPage.LastOpenedPage,
                "Which page the wheel opens on. FirstPage: always page 1. LastOpenedPage: the page you were on last time.");
            // AcceptableValueRange makes BepInEx clamp this entry to 0–10 seconds, so a saved
            // value of 15 reads back as 10.
            DestroyDelay = cfg.Bind("General", "DestroyDelay", 0f,
                new ConfigDescription("Seconds to wait after BingBong finishes talking before it is removed from your hands.",
                    new AcceptableValueRange<float>(0f, 10f)));
            PrefabName = cfg.Bind("Advanced", "PrefabName", "BingBong_Prop Variant",
                "Prefab name (under Resources/0_Items) of the BingBong to spawn. 'BingBong_Prop Variant' is the airport one that faces outward; 'BingBong' is the shore / item spawner one that faces you.");
            DebugLogging = cfg.Bind("Advanced", "DebugLogging", false,
                "Log spawn / speak / destroy events to the BepInEx console.");
        }
    }

    // ---------------------------------------------------------------- toast

    /// <summary>Little red caption in the top-left corner.</summary>
    internal sealed class Toast : MonoBehaviour
    {
        /// <summary>
        /// The caption stays fully opaque for ShowSeconds and then fades out over FadeSeconds, 2.5
        /// seconds in all.
        /// </summary>
        private const float ShowSeconds = 2f;
        private const float FadeSeconds = 0.5f;

        private TMPro.TextMeshProUGUI text;
        private float remaining;

        /// <summary>
        /// The UI is built on first use. If the emote wheel is not available yet, the message goes
        /// to the log instead and the next call tries to build again.
        /// </summary>
        internal void Show(string message)
        {
            if (text == null && !Build())
            {
                Plugin.Log.LogWarning(message);
                return;
            }
            text.text = message;
            text.alpha = 1f;
            remaining = ShowSeconds + FadeSeconds;
            text.gameObject.SetActive(true);
        }

        private void Update()
        {
            if (text == null || remaining <= 0) return;
            // Unscaled time keeps the countdown running even when Time.timeScale is zero.
            remaining -= Time.unscaledDeltaTime;
            // Alpha is the remaining time divided by the fade length, clamped to 0–1. At 1.5 s
            // left it stays 1, at 0.25 s left it is 0.5, and it reaches 0 as the countdown ends.
            text.alpha = Mathf.Clamp01(remaining / FadeSeconds);
            if (remaining <= 0) text.gameObject.SetActive(false);
        }

        /// <summary>
        /// Creates a child overlay canvas holding one TextMeshPro label. It returns false without
        /// creating anything when GUIManager or its emote wheel is missing, because the label
        /// copies the wheel's font and material.
        /// </summary>
        private bool Build()
        {
            GUIManager gui = GUIManager.instance;
            EmoteWheel wheel = gui != null && gui.emoteWheel != null ? gui.emoteWheel.GetComponent<EmoteWheel>() : null;
            if (wheel == null) return false;

            var go = new GameObject("BingBongCommunicationToast", typeof(RectTransform));
            go.transform.SetParent(transform, false);
            Canvas canvas = go.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            // A high sorting order draws the caption above overlay canvases that have lower
            // orders.
            canvas.sortingOrder = 500;

            var textGo = new GameObject("Text", typeof(RectTransform));
            textGo.transform.SetParent(go.transform, false);
            var rt = (RectTransform)textGo.transform;
            rt.anchorMin = new Vector2(0f, 1f);
            rt.anchorMax = new Vector2(0f, 1f);
            rt.pivot = new Vector2(0f, 1f);
            // Anchor and pivot are both at the top-left corner, so this offset places the label's
            // corner 30 units right of and below the screen corner.
            rt.anchoredPosition = new Vector2(30f, -30f);
            rt.sizeDelta = new Vector2(900f, 60f);

            text = textGo.AddComponent<TMPro.TextMeshProUGUI>();
            // Same font as the wheel labels
            text.font = wheel.selectedEmoteName.font;
            text.fontSharedMaterial = wheel.selectedEmoteName.fontSharedMaterial;
            text.fontSize = 30f;
            text.color = new Color(1f, 0.45f, 0.4f);
            text.alignment = TMPro.TextAlignmentOptions.TopLeft;
            // Stops the caption from catching pointer clicks meant for UI beneath it.
            text.raycastTarget = false;
            return true;
        }
    }

    // ---------------------------------------------------------------- Harmony

    [HarmonyPatch]
    internal static class Patches
    {
        // Keep the hud up while we are holding the key (BingBong is "open" then)
        [HarmonyPostfix]
        [HarmonyPatch(typeof(GUIManager), nameof(GUIManager.wheelActive), MethodType.Getter)]
        private static void WheelActivePostfix(ref bool __result)
        {
            // This postfix can only raise the getter's result to true; when the wheel is closed,
            // the game's own value passes through unchanged.
            if (BingBongWheel.IsOpen) __result = true;
        }

        // ---- Player actions -> controller ---------------------------------

        [HarmonyPrefix]
        [HarmonyPatch(typeof(CharacterItems), nameof(CharacterItems.DoDropping))]
        private static bool DoDroppingPrefix(CharacterItems __instance)
        {
            // A Harmony prefix that returns true lets the game's method run. Without a controller
            // the game behaves normally; otherwise the controller's answer decides whether
            // dropping goes ahead.
            if (BingBongController.Instance == null) return true;
            return BingBongController.Instance.HandleDropping(__instance);
        }

        [HarmonyPrefix]
        [HarmonyPatch(typeof(CharacterItems), nameof(CharacterItems.EquipSlot))]
        private static bool EquipSlotPrefix(CharacterItems __instance)
        {
            // Same pattern as dropping: a false return from OnEquipSlot skips the game's
            // EquipSlot.
            if (BingBongController.Instance == null) return true;
            return BingBongController.Instance.OnEquipSlot(__instance);
        }

        [HarmonyPrefix]
        [HarmonyPatch(typeof(Item), nameof(Item.StartUsePrimary))]
        private static void StartUsePrimaryPrefix(Item __instance)
        {
            // These prefixes return void, so the game's use method always runs after the
            // controller has been notified.
            BingBongController.Instance?.OnItemUsed(__instance);
        }

        [HarmonyPrefix]
        [HarmonyPatch(typeof(Item), nameof(Item.StartUseSecondary))]
        private static void StartUseSecondaryPrefix(Item __instance)
        {
            BingBongController.Instance?.OnItemUsed(__instance);
        }
    }

    // ---------------------------------------------------------------- plugin entry

    [BepInPlugin(Id, Id, "0.1.1")]
    [BepInDependency("com.github.PEAKModding.PEAKLib.ModConfig", BepInDependency.DependencyFlags.SoftDependency)]
    public class Plugin : BaseUnityPlugin
    {
        public const string Id = "BingBongCommunication";
        internal static ManualLogSource Log { get; private set; }

        public static string Name => Id;
        public static string Version => "0.1.1";

        private void Awake()
        {
            // Log is assigned first because later code, including Toast's fallback, writes through
            // it.
            Log = Logger;
            PluginConfig.Init(Config);

            var harmony = new Harmony(Id);
            harmony.PatchAll(typeof(Patches));

            GameObject brain = new GameObject(Id);
            DontDestroyOnLoad(brain);
            // The object survives scene loads, is hidden from the hierarchy and is not saved with
            // scenes, so the controller persists across scene changes.
            brain.hideFlags = HideFlags.HideAndDontSave;
            brain.AddComponent<BingBongController>();

            Log.LogInfo($"Plugin {Name} v{Version} is loaded!");
        }
    }
}
