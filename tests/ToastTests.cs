/*
 * Checks the mod's toast: its text, colour and canvas order, its timing and fade, the game's
 * language, and the fallback to the log when the HUD is missing.
 */
using System.Linq;
using BingBongCommunication;
using TMPro;
using UnityEngine;
using Xunit;

// The mod's messages.
public class ToastTests : PluginTest
{
    private static TextMeshProUGUI Toast => Engine.All<TextMeshProUGUI>().Single(t => t.transform.parent.gameObject.name == "BingBongCommunicationToast");

    [Fact]
    public void Toast_ShowsRedOverTheHudForTwoSecondsThenFades()
    {
        Load();
        Do("slot 0", "press T");

        Assert.Equal("Your hands are full", Toast.text);
        Assert.Equal(new Color(1f, 0.45f, 0.4f), Toast.color);
        Assert.Equal(500, Toast.GetComponentInParent<Canvas>().sortingOrder);
        // At 1.9 s the toast is fully opaque, at 2.25 s it is part way through the fade, and by
        // 2.55 s it is hidden.
        Wait(1.9f);
        Assert.Equal(1f, Toast.alpha);
        Wait(0.35f);
        Assert.InRange(Toast.alpha, 0.3f, 0.7f);
        Wait(0.3f);
        Assert.False(Toast.gameObject.activeSelf);
    }

    [Theory]
    [InlineData("FR", "Vous avez les mains pleines")]
    [InlineData("20", "Your hands are full")]
    public void Toast_SpeaksTheGamesLanguage(string language, string message)
    {
        Load();
        Do("language " + language, "slot 0", "press T");
        Assert.Equal(message, Toast.text);
    }

    [Fact]
    public void Toast_BeforeTheHudExists_GoesToTheLog()
    {
        Load();
        // Without the emote wheel the toast has no HUD to go on, so the message is logged as a
        // warning.
        GUIManager.instance.emoteWheel = null;
        Do("slot 0", "press T");
        Assert.Contains("[Warning:BingBongCommunication] Your hands are full", Log.ToString());
    }
}
