/*
 * Checks summoning. Holding the key spawns the companion in the right hand and opens the wheel on
 * its first page, and reopening while it is still held reuses it. States that refuse the summon
 * spawn nothing and may show a toast, and a missing prefab is reported. A wall shortens the spawn
 * offset, and the lines follow a fixed display order.
 */
using System;
using System.Linq;
using BingBongCommunication;
using UnityEngine;
using Xunit;

// Summoning the companion and opening the wheel.
public class SummonTests : PluginTest
{
    [Fact]
    public void HoldingTheKey_SpawnsInTheRightHandAndOpensTheFirstPage()
    {
        Load();
        Do("press T");

        Assert.Equal("BingBong_Prop Variant(Clone)", Held.gameObject.name);
        Assert.Contains("hands: BingBong_Prop Variant(Clone) at (0.00, 0.00, 0.60) from the right arm", Host.Screen());
        Assert.NotNull(Held.instanceData);
        Assert.True(GUIManager.instance.wheelActive);
        string screen = Host.Screen();
        Assert.Contains("HUD/BingBongWheel/Name: 1 / 4", screen);
        string[] counterClockwise = { "N", "NW", "W", "SW", "S", "SE", "E", "NE" };
        int[] expected = { 0, 5, 8, 4, 1, 2, 7, 3 };
        for (int i = 0; i < 8; i++)
        {
            Assert.Contains($"BingBongWheel/{counterClockwise[i]}/Icon/Line: Line {expected[i]}\n", screen);
        }

        // Reopened with it still in hand (talking after the release): no second spawn.
        Do("release T", "press T");
        // Split and Skip(1) leave one piece per EquipSlotRpc entry, so a single equip means no
        // second spawn.
        Assert.Single(Log.ToString().Split("EquipSlotRpc").Skip(1));
        Assert.Single(Engine.All<Item>(), i => i.gameObject.name.EndsWith("(Clone)"));
        Assert.True(GUIManager.instance.wheelActive);
    }

    [Theory]
    [InlineData("slot 0", "Your hands are full")]
    [InlineData("climb", "You can't do that while climbing")]
    [InlineData("leave", null)]
    [InlineData("faint", null)]
    [InlineData("window", null)]
    [InlineData("other wheel", null)]
    public void Refusals_SpawnNothing(string state, string toast)
    {
        Load();
        // A blocking window and another open wheel are set on GUIManager directly; the other
        // states come from commands.
        if (state == "window") GUIManager.instance.windowBlockingInput = true;
        else if (state == "other wheel") GUIManager.instance.emoteWheel.SetActive(true);
        else Do(state);
        Item before = Held;
        Do("press T");

        Assert.Same(before, Held);
        Assert.False(BingBongWheel.IsOpen);
        Assert.DoesNotContain("[RPC] SetItemInstanceDataRPC", Log.ToString());
        string shown = Host.Screen();
        // For a null toast the text searched for ends in "Text: " and a newline, which must not
        // appear, so no toast shows.
        Assert.Equal(toast != null, shown.Contains("BingBongCommunicationToast/Text: " + toast + "\n"));
    }

    [Fact]
    public void NoUsablePrefab_ToastsNotFoundAndLogsTheError()
    {
        Load();
        // Both prefab names are destroyed so that neither lookup can succeed.
        UnityEngine.Object.DestroyImmediate(Resources.Load<GameObject>("0_Items/BingBong_Prop Variant"));
        UnityEngine.Object.DestroyImmediate(Resources.Load<GameObject>("0_Items/BingBong"));
        Do("press T");

        Assert.Null(Held);
        Assert.Contains("[Error  :BingBongCommunication] No BingBong prefab found (looked for 'BingBong_Prop Variant' and 'BingBong').", Log.ToString());
        Assert.Contains("BingBongCommunicationToast/Text: Bing Bong not found", Host.Screen());
    }

    [Theory]
    [InlineData("0.3", "(0.00, 0.00, 0.10)")]
    [InlineData("0.55", "(0.00, 0.00, 0.15)")]
    public void AWallInFront_KeepsTheSpawnShortOfIt(string distance, string offset)
    {
        Load();
        Do("wall " + distance, "press T");

        Assert.Contains($"at {offset} from the right arm", Host.Screen());
    }

    [Theory]
    [InlineData(28, new[] { 0, 5, 8, 4, 1, 2, 7, 3, 14, 10, 15, 17, 11, 9, 12, 16, 24, 18, 21, 20, 25, 6, 13, 19, 23, 22, 26, 27 })]
    [InlineData(10, new[] { 0, 5, 8, 4, 1, 2, 7, 3, 9, 6 })]
    public void Lines_FollowTheDisplayOrderWithoutMissingOnesAndThenTheRest(int count, int[] order)
    {
        Load();
        Action_AskBingBong ask = Resources.Load<GameObject>("0_Items/BingBong_Prop Variant").GetComponent<Action_AskBingBong>();
        // Trimming the prefab's responses changes what GetLines reads; with 10 responses the
        // result is the 28-line order with the indices from 10 up left out.
        ask.responses = ask.responses.Take(count).ToArray();

        (int[] indices, string[] lines) = BingBongSource.GetLines();
        Assert.Equal(order, indices);
        Assert.Equal(order.Select(i => "Line " + i), lines);
    }
}
