/*
 * Checks the settings: the wheel key given as a KeyCode name, the fallback when the prefab name is
 * missing, and debug logging of each event.
 */
using System.Linq;
using Xunit;

// The settings that change behaviour.
public class SettingsTests : PluginTest
{
    [Theory]
    [InlineData("Y", "Y")]
    [InlineData("Alpha1", "Digit1")]
    [InlineData("LeftControl", "LeftCtrl")]
    [InlineData("Return", "Enter")]
    [InlineData("BackQuote", "Backquote")]
    [InlineData("None", "None")]
    public void WheelKey_OpensWithItsInputSystemKeyAndNoneNever(string keyCode, string key)
    {
        Load($"[General]\nWheelKey = {keyCode}\n");
        // With another key set, the default T no longer summons anything.
        Do("press T", "release T");
        Assert.Null(Held);

        Do("press " + key);
        Assert.Equal(key != "None", Held != null);
    }

    [Fact]
    public void AMissingPrefabName_FallsBackToBingBong()
    {
        Load("[Advanced]\nPrefabName = Nope\n");
        Do("press T");

        Assert.Equal("BingBong(Clone)", Held.gameObject.name);
        Assert.Contains("[Info   :BingBongCommunication] Using BingBong prefab 'BingBong'.", Log.ToString());
    }

    [Fact]
    public void DebugLogging_LogsEachEventAsItHappens()
    {
        Load("[Advanced]\nDebugLogging = true\n");
        Do("press T", "mouse 700 540", "release T", "use", "drop", "press T", "mouse 960 540", "release T");

        // The second summon is released at the centre, where nothing is hovered, so it is
        // destroyed at once instead of speaking.
        string[] expected = { "Spawned BingBong (view ", "Ask line #8.", "Pending destroy cancelled.", "BingBong left the hands.",
            "Spawned BingBong (view ", "Destroyed BingBong." };
        // l[32..] drops the 32-character "[Info   :BingBongCommunication] " prefix, and spawn
        // lines are cut to their start because the view number varies.
        Assert.Equal(expected, Log.ToString().Split('\n')
            .Where(l => l.StartsWith("[Info   :BingBongCommunication]") && !l.Contains("loaded") && !l.Contains("prefab"))
            .Select(l => l[32..]).Select(l => l.StartsWith(expected[0]) ? expected[0] : l));
    }
}
