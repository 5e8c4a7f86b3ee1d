/*
 * Checks sound through the private static AudioSource fields of SoundManager, named bgm, jingle
 * and se. It tests that sound switched off in the settings stays off after a restart and stops
 * whatever is playing. It also tests that later play calls stay silent.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

public class SoundTest : GameTest
{
    static readonly string[] players = { "bgm", "jingle", "se" };

    internal static bool Playing(string player)
    {
        // The field is static, so GetValue takes null. A wrong name makes f null and the call
        // throws.
        var f = typeof(SoundManager).GetField(player, BindingFlags.NonPublic | BindingFlags.Static);
        return ((AudioSource)f.GetValue(null)).isPlaying;
    }

    [Fact]
    public void SoundSwitchedOffInTheSettingsStaysOffAfterARestart()
    {
        const string button = "Canvas/ConfigPanelAndroid/SoundButton";
        Assert.True(Playing("bgm"));
        // The first tutorial is closed before the settings button is clicked, and Escape closes
        // the panel again.
        Run("click Canvas/FirstTutorial/CloseButton", "click Canvas/SettingButton", "click " + button, "key Escape 0.1");
        Assert.Equal("サウンドOFF", Text(button + "/Text"));
        Assert.False(Playing("bgm"));

        Restart();
        Assert.Equal("サウンドOFF", Text(button + "/Text"));
        Assert.Equal("Sprite/UI/sound_off", Find(button).GetComponent<UnityEngine.UI.Image>().sprite.name);
        Assert.False(Playing("bgm"));
        Run("click Canvas/SettingButton", "click " + button);
        Assert.Equal("サウンドON", Text(button + "/Text"));
        Assert.True(Playing("bgm"));
    }

    [Fact]
    public void NothingPlaysWithSoundOffAndSwitchingOffSilencesWhatPlays()
    {
        SoundManager.PlayJingle(Sound.Jingle_GameStart);
        SoundManager.PlaySe(Sound.SE_HurryUp, true);
        Assert.All(players, p => Assert.True(Playing(p)));

        // Turning sound off through SaveData must also stop all three players that are already
        // running.
        SaveData.ToggleEnableSound();
        Assert.All(players, p => Assert.False(Playing(p)));

        SoundManager.PlayBgm(Sound.BGM_Menu, true);
        SoundManager.PlayJingle(Sound.Jingle_GameStart);
        SoundManager.PlaySe(Sound.SE_Item);
        Assert.All(players, p => Assert.False(Playing(p)));
    }
}
