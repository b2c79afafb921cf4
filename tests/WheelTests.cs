/*
 * Checks the wheel. Clicks page through four pages, and reopening starts on the last or the first
 * page as configured. The pointer's direction from the centre picks a slice, and releasing says
 * that line with its response index, then removes the companion after a delay. The dead zone or an
 * empty slice removes it at once without speaking.
 */
using BingBongCommunication;
using Xunit;

// Paging the wheel and saying the hovered line.
public class WheelTests : PluginTest
{
    private static void Shows(params string[] texts) => System.Array.ForEach(texts, t => Assert.Contains(t + "\n", Host.Screen()));

    [Fact]
    public void Clicks_TurnThePagesWithinBothEnds()
    {
        Load();
        Do("press T", "mouse 960 540", "click left");
        Shows("Name: 1 / 4", "Next: >");
        Assert.DoesNotContain("Prev: <", Host.Screen());

        Do("click right");
        Shows("Name: 2 / 4", "Prev: <", "/N/Icon/Line: Line 14", "/NW/Icon/Line: Line 10", "/W/Icon/Line: Line 15", "/SW/Icon/Line: Line 17",
            "/S/Icon/Line: Line 11", "/SE/Icon/Line: Line 9", "/E/Icon/Line: Line 12", "/NE/Icon/Line: Line 16");

        Do("click right", "click right", "click right");
        // The last page holds the last four of the 28 lines, filling only N, NW, W and SW, and the
        // Next arrow is dimmed.
        Shows("Name: 4 / 4", "Next: > (alpha 0.25)", "Next/NoPage: No page",
            "/N/Icon/Line: Line 23", "/NW/Icon/Line: Line 22", "/W/Icon/Line: Line 26", "/SW/Icon/Line: Line 27");
        Assert.DoesNotContain("/E/Icon/Line", Host.Screen());

        Do("mouse 640 540", "click left");
        Shows("/N/Icon/Line: Line 24");
        Do("mouse 1260 540", "click left");
        Shows("/N/Icon/Line: Line 23");
        Do("mouse 960 100", "click left");
        Shows("/N/Icon/Line: Line 24");
    }

    [Theory]
    [InlineData("", "2 / 4")]
    [InlineData("[General]\nReopen = FirstPage\n", "1 / 4")]
    public void Reopening_StartsOnTheConfiguredPage(string settings, string page)
    {
        Load(settings);
        Do("press T", "mouse 960 540", "click right", "release T", "press T");
        Shows("Name: " + page);
    }

    [Fact]
    public void Releasing_SaysTheHoveredLineThenLeavesTheHands()
    {
        Load();
        // Screen y grows upward, so 960 800 is straight above the 960 540 centre and points at N.
        Do("press T", "mouse 960 800");
        Shows("Name: Line 0", "selected: N");
        Do("mouse 700 540");
        Shows("Name: Line 8", "selected: W");

        Do("release T");
        Assert.Contains("[RPC] Ask(8, False)", Log.ToString());
        Shows("BingBong_Prop Variant(Clone)/Subtitles: Line 8");
        Wait(1.8f);
        Assert.NotNull(Held);
        Wait(0.3f);
        Assert.Null(Held);
        Assert.Contains("[RPC] DestroyHeldItemRpc()", Log.ToString());
    }

    [Fact]
    public void ALineOnALaterPage_SendsItsOwnResponseIndex()
    {
        Load();
        Do("press T", "click right", "mouse 700 540", "release T");
        Assert.Contains("[RPC] Ask(15, False)", Log.ToString());
    }

    [Theory]
    [InlineData("mouse 970 550", "1 / 4")]
    [InlineData("click right;click right;click right;mouse 1200 540", "4 / 4")]
    public void NothingHovered_InTheDeadZoneOrOnAnEmptySlice_LeavesAtOnceSilently(string commands, string page)
    {
        Load();
        Do("press T");
        Do(commands.Split(';'));
        Shows("Name: " + page, "selected: none");

        Do("release T");
        Assert.Null(Held);
        Assert.DoesNotContain("Ask(", Log.ToString());
    }

    [Theory]
    [InlineData("[General]\nDestroyDelay = 1\n", false)]
    [InlineData("", true)]
    public void Removal_WaitsForTheDelayOrAboutThreeSecondsWithoutAVoice(string settings, bool silent)
    {
        Load(settings);
        if (silent)
        {
            // With every clip cleared the line is voiceless; both cases expect removal between 2.8
            // and 3.2 seconds after the release.
            foreach (Action_AskBingBong.Response r in BingBongSource.GetAsk(BingBongSource.Prefab).responses) r.clip = null;
        }
        Do("press T", "mouse 700 540", "release T");
        Wait(2.8f);
        Assert.NotNull(Held);
        Wait(0.4f);
        Assert.Null(Held);
    }
}
