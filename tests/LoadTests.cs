/*
 * Loads once with a settings file and checks the bound values, the rewritten file with its
 * defaults and comments, the Harmony patches owned by the plug-in, the controller object and the
 * load message.
 */
using System.IO;
using System.Linq;
using BingBongCommunication;
using HarmonyLib;
using UnityEngine;
using Xunit;

public class LoadTests : PluginTest
{
    [Fact]
    public void Load_BindsSettingsAppliesPatchesAndWakesTheController()
    {
        Load("[General]\nWheelKey = Y\nDestroyDelay = 25\n");

        Assert.Equal(KeyCode.Y, PluginConfig.WheelKey.Value);
        // 25 lies outside the 0 to 10 range, so 10 is read and written back to the file.
        Assert.Equal(10f, PluginConfig.DestroyDelay.Value);
        string file = File.ReadAllText(ConfigFile);
        foreach (string line in new[] { "[General]", "WheelKey = Y", "Reopen = LastOpenedPage", "# Acceptable value range: From 0 to 10",
                     "DestroyDelay = 10", "[Advanced]", "PrefabName = BingBong_Prop Variant", "DebugLogging = False", "# Default value: T" })
        {
            Assert.Contains(line, file);
        }
        // The names are sorted, so the order in which the patches were applied doesn't matter.
        Assert.Equal(
            new[] { "DoDropping", "EquipSlot", "get_wheelActive", "StartUsePrimary", "StartUseSecondary" },
            Harmony.GetAllPatchedMethods().Where(m => Harmony.GetPatchInfo(m).Owners.Contains(Plugin.Id)).Select(m => m.Name).Order());
        Assert.True(BingBongController.Instance.gameObject.TryGetComponent(out Toast _));
        Assert.Equal(Plugin.Id, BingBongController.Instance.gameObject.name);
        Assert.Contains("[Info   :BingBongCommunication] Plugin BingBongCommunication v0.1.1 is loaded!", Log.ToString());
    }
}
