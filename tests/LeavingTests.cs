/*
 * Checks how the summoned companion leaves the hands: dropped before use it is destroyed, dropped
 * after use the game's own drop keeps it in the world, and a slot switch or fainting destroys it.
 * Tests count the spawned copies and read the held item and the captured log.
 */
using System.Linq;
using BingBongCommunication;
using UnityEngine;
using Xunit;

// The companion leaving the hands.
public class LeavingTests : PluginTest
{
    /// <summary>
    /// Instantiated copies carry Unity's "(Clone)" suffix, so the prefab itself is not counted.
    /// </summary>
    private static int Companions => Engine.All<Item>().Count(i => i.gameObject.name.EndsWith("(Clone)"));

    [Fact]
    public void ADropTap_DestroysItInsteadOfDroppingIt()
    {
        Load();
        Do("press T");
        Character.localCharacter.refs.items.throwChargeLevel = 0.8f;
        Do("drop");

        Assert.Null(Held);
        Assert.Equal(0, Companions);
        Assert.Equal(0f, Character.localCharacter.refs.items.throwChargeLevel);
        Assert.False(BingBongWheel.IsOpen);
    }

    [Fact]
    public void WhileInUse_TheGamesDropRunsAndItIsForgotten()
    {
        Load();
        Do("press T", "mouse 700 540", "release T", "use", "drop", "wait 5");

        Assert.Null(Held);
        Assert.Equal(1, Companions);
        Assert.DoesNotContain("DestroyHeldItemRpc", Log.ToString());
    }

    [Theory]
    [InlineData("slot 0", "Flare", 2)]
    [InlineData("unselect", null, 1)]
    public void ASlotSwitch_DestroysIt_AndOnlyTheUnselectPressIsSwallowed(string command, string nowHeld, int equips)
    {
        Load();
        Do("press T", command);

        Assert.Equal(nowHeld, Held?.gameObject.name);
        Assert.Equal(0, Companions);
        // n RPC entries split the log into n + 1 pieces; slot 0 expects the spawn's equip plus the
        // switch, and unselect expects only the spawn's.
        Assert.Equal(equips, Log.ToString().Split("[RPC] EquipSlotRpc").Length - 1);
        Assert.False(BingBongWheel.IsOpen);
    }

    [Fact]
    public void Fainting_ClosesTheWheelAndDestroysIt()
    {
        Load();
        Do("press T", "faint");

        Assert.Equal(0, Companions);
        Assert.False(GUIManager.instance.wheelActive);
    }

    [Fact]
    public void UsingIt_CancelsAPendingRemoval()
    {
        Load();
        Do("press T", "mouse 700 540", "release T", "use", "wait 5");
        Assert.Equal(1, Companions);
        Assert.NotNull(Held);
    }
}
