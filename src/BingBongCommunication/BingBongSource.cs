using System.Linq;
using UnityEngine;

namespace BingBongCommunication
{
    internal static class BingBongSource
    {
        // Falls back to "BingBong" when the configured prefab is missing.
        // The found prefab is cached.
        internal static Item Prefab
        {
            get
            {
                if (prefab == null)
                {
                    // A configured prefab counts only if it has an Item and an ask action;
                    // otherwise the built-in name is tried.
                    prefab = Load(PluginConfig.PrefabName.Value) ?? Load(FallbackName);
                    // A missing prefab is not cached, so each later access searches and logs the
                    // error again.
                    if (prefab == null)
                    {
                        Plugin.Log.LogError($"No BingBong prefab found (looked for '{PluginConfig.PrefabName.Value}' and '{FallbackName}').");
                    }
                    else
                    {
                        Plugin.Log.LogInfo($"Using BingBong prefab '{prefab.gameObject.name}'.");
                    }
                }
                return prefab;
            }
        }

        // Resources path is the prefab's actual name, so a modded variant hands
        // peers the right source automatically.
        internal static string PrefabPath => "0_Items/" + Prefab.gameObject.name;

        /// <summary>
        /// Includes inactive children, as the ask action may sit on a disabled object.
        /// </summary>
        internal static Action_AskBingBong GetAsk(Item item) => item.GetComponentInChildren<Action_AskBingBong>(true);

        // (response index, line) pairs for the wheel, in a readable order;
        // lines past the known order keep their default position.
        internal static (int[] indices, string[] lines) GetLines()
        {
            Action_AskBingBong ask = Prefab != null ? GetAsk(Prefab) : null;
            if (ask == null || ask.responses == null)
            {
                return (System.Array.Empty<int>(), System.Array.Empty<string>());
            }

            int count = ask.responses.Length;
            // Entries beyond the prefab's response count are dropped, so a shorter list never
            // indexes past its end.
            var ordered = DisplayOrder.Where(i => i < count).ToList();
            // Example: with 28 responses, 26 and 27 are missing from the display order and
            // appended after it in ascending order.
            ordered.AddRange(Enumerable.Range(0, count).Except(ordered));
            int[] indices = ordered.ToArray();
            // indices and lines stay parallel: lines[k] is the text of response indices[k].
            string[] lines = indices.Select(i => LocalizedText.GetText(ask.responses[i].subtitleID, true)).ToArray();
            return (indices, lines);
        }

        private static Item Load(string name)
        {
            GameObject go = Resources.Load<GameObject>("0_Items/" + name);
            Item item = go != null ? go.GetComponent<Item>() : null;
            return item != null && GetAsk(item) != null ? item : null;
        }

        private const string FallbackName = "BingBong";

        private static readonly int[] DisplayOrder =
        {
            0, 5, 8, 4, 1, 2, 7, 3, 14, 10, 15, 17, 11, 9, 12, 16, 24, 18, 21, 20, 25, 6, 13, 19, 23, 22,
        };

        private static Item prefab;
    }
}
