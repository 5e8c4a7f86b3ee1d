/*
 * Starts each game mode from the main menu and checks the round, play counts, keys, high score and
 * tutorial that each mode sets up. Menu writes a saved history and reloads the menu, so every case
 * begins from a known round and key count.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

public class GameModeTest : GameTest
{
    // The player's earlier history, then the menu opened anew.
    void Menu(int round, int keys = 0)
    {
        SaveData.menuTutorialFlag = true;
        SaveData.currentNormalRound = round;
        SaveData.specialKey = keys;
        // Saves before the load so that the menu reads these values.
        SaveData.SaveAll();
        Run("load MainMenu");
    }

    [Fact]
    public void NormalGameStartsNewContinuesTheSavedRoundAndContinuesAfterAnAd()
    {
        Menu(6);
        // Continue resumes the saved round 6 and shows it on the status bar.
        Run("click Canvas/NormalButton", "click Canvas/NormalGameDialog/Panel/NormalContinue", "wait 4");
        Assert.Equal(6, RoundManager.instance.Round);
        Assert.Equal("6", Text("Common/Canvas/Status/Round"));

        Menu(6);
        Run("click Canvas/NormalButton", "click Canvas/NormalGameDialog/Panel/NormalNewGame");
        Assert.True(Active("Canvas/NewGameConfirm"));
        // A new game needs the confirm step; it resets the saved round to 1 and counts a second
        // Normal play.
        Run("click Canvas/NewGameConfirm/YesButton", "wait 4");
        Assert.Equal(1, RoundManager.instance.Round);
        Assert.Equal(1, SaveData.currentNormalRound);
        Assert.Equal(2, SaveData.normalPlayCount);

        // With an ad ready and a count of 3, the plain continue is hidden. The ad continue resumes
        // round 4, sets the count to 1 and brings the patrol car.
        Advertisement.ready = true;
        GameContext.adContinueCount = 3;
        Menu(4);
        Run("click Canvas/NormalButton");
        Assert.False(Active("Canvas/NormalGameDialog/Panel/NormalContinue"));
        Run("click Canvas/NormalGameDialog/Panel/NormalAdContinue", "wait 4");
        Assert.Equal(4, RoundManager.instance.Round);
        Assert.Equal(1, GameContext.adContinueCount);
        Assert.NotNull(Find("PatrolCar(Clone)"));
    }

    [Fact]
    public void ASecondTapOnNormalAtRoundOneStartsNoSecondGame()
    {
        // A double tap counts a single play and leads to the start tutorial.
        Run("click Canvas/FirstTutorial/CloseButton", "click Canvas/NormalButton", "click Canvas/NormalButton", "wait 4");
        Assert.Equal(1, SaveData.normalPlayCount);
        Assert.True(Active("Common/Canvas/GameStartTutorial"));
    }

    [Fact]
    public void SpecialGameSpendsAKeyAndIsRefusedWithNone()
    {
        Menu(1, 1);
        Run("click Canvas/SpecialButton", "wait 4");
        Assert.Equal(GameMode.Special, GameContext.mode);
        Assert.Equal(0, SaveData.specialKey);
        Assert.True(Active("Common/Canvas/SpecialTutorial"));

        Run("load MainMenu");
        Assert.False(Find("Canvas/SpecialButton").GetComponent<Button>().interactable);
        // Without a key the button is not interactable, so the click loads no game: there is no
        // Common, and the Special play count stays at 1.
        Run("click Canvas/SpecialButton", "wait 4");
        Assert.Null(Find("Common"));
        Assert.Equal(1, SaveData.specialPlayCount);
    }

    [Fact]
    public void ChallengeGameStartsAtRoundOneWithItsOwnHighScore()
    {
        SaveData.challengeHighScore = 777;
        Menu(5);
        // Challenge ignores the saved round 5, starts at round 1 and shows its own high score.
        Run("click Canvas/ChallengeButton", "wait 4");
        Assert.Equal(GameMode.Challenge, GameContext.mode);
        Assert.Equal("1", Text("Common/Canvas/Status/Round"));
        Assert.Equal("777", Text("Common/Canvas/Status/HighScore"));
        Assert.Equal(1, SaveData.challengePlayCount);
        Assert.True(Active("Common/Canvas/GameStartTutorial"));
    }
}
