/*
 * Checks normal-mode rounds: the first-play tutorial, how each round's stage is chosen away from
 * recent stages, round texts, stage preloading, and the return to the menu when a stage cannot
 * load. ClearStage takes every item and waits for the next round.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class RoundTest : GameTest
{
    // Takes every item of the stage in play; the last one clears it and the next round starts.
    void ClearStage()
    {
        // FindGameObjectsWithTag finds only active objects, so this takes the current stage's
        // items.
        foreach (var item in GameObject.FindGameObjectsWithTag("Item")) Run("touch Player0(Clone) " + item.name);
        Run("wait 4");
    }

    static int StageId { get { return GameManager.instance.currentStage.stageID; } }

    [Fact]
    public void RoundsPlayTheCoursesStagesWithTheFirstPlayTutorialAndRoundTexts()
    {
        Run("click Canvas/FirstTutorial/CloseButton", "click Canvas/NormalButton", "wait 4");
        Assert.True(Active("Common/Canvas/GameStartTutorial"));
        Run("click Common/Canvas/GameStartTutorial/NextButton", "click Common/Canvas/GameStartTutorial/GameStart");
        Assert.InRange(StageId, 1, 4);
        Assert.False(Active("Common/Canvas/Loading"));
        int first = StageId;

        ClearStage();
        Assert.Equal("2", Text("Common/Canvas/Status/Round"));
        // Round 2 must not replay the stage just cleared, and only round 3 shows a round text.
        Assert.NotEqual(first, StageId);
        Assert.False(Active("Common/Canvas/RoundText"));

        ClearStage();
        Assert.Equal(3, RoundManager.instance.Round);
        Assert.True(Active("Common/Canvas/RoundText"));
        Assert.StartsWith("みんなでかかれニャ", Text("Common/Canvas/RoundText/Text"));
        Assert.Equal(3, SaveData.highestNormalRound);
    }

    /// <summary>
    /// The queue runs from oldest to newest. In 3,1,2,4,3 the stage 3 is played again at the end,
    /// so 1 is the one played longest ago. Rounds 5 and 10 draw from stages 5 to 8.
    /// </summary>
    [Theory]
    [InlineData(1, new[] { 1, 2, 3 }, 4)]    // the one not played lately
    [InlineData(2, new[] { 4, 1, 2, 3 }, 4)] // all played lately: the one played longest ago
    [InlineData(3, new[] { 3, 1, 2, 4, 3 }, 1)]
    [InlineData(5, new[] { 5, 6, 8 }, 7)]    // round 5: the boss group
    [InlineData(6, new[] { 1, 2, 4 }, 3)]    // round 6: the course starts over
    [InlineData(10, new[] { 6, 7, 8 }, 5)]
    public void TheCourseAvoidsTheRecentStages(int round, int[] recent, int expected)
    {
        var course = Resources.Load("StageGroup/NormalModeSetting") as CourseSetting;
        Assert.Equal(expected, course.GetStageIdByRound(round, new Queue<int>(recent)));
        // With 1 and 2 recent, twenty random picks for round 1 must all be 3 or 4.
        for (int i = 0; i < 20; i++)
            Assert.Contains(course.GetStageIdByRound(1, new Queue<int>(new[] { 1, 2 })), new[] { 3, 4 });
    }

    int Loads { get { return log.FindAll(l => l.Contains("のステージ読み込み開始")).Count; } }

    [Fact]
    public void PreloadedStagesPlayInTurn()
    {
        // With preLoadRound 2, the start loads two stages. Round 2 uses the preloaded one with no
        // new load, and only one Stage object remains. Clearing it loads two more, so the count
        // goes from 2 to 4.
        GlobalSetting.preLoadRound = 2;
        StartNormalGame();
        Assert.Equal(1, RoundManager.instance.Round);
        Assert.True(RoundManager.instance.HasMoreStage);
        Assert.Equal(2, Loads);

        ClearStage();
        Assert.Equal(2, RoundManager.instance.Round);
        Assert.StartsWith("Round2 ", GameManager.instance.currentStage.name);
        Assert.False(RoundManager.instance.HasMoreStage);
        Assert.Single(GameObject.FindGameObjectsWithTag("Stage"));
        Assert.Equal(2, Loads);

        ClearStage();
        Assert.StartsWith("Round3 ", GameManager.instance.currentStage.name);
        Assert.True(RoundManager.instance.HasMoreStage);
        Assert.Equal(4, Loads);
    }

    [Fact]
    public void AStageThatDoesNotLoadSendsTheGameBackToTheMenu()
    {
        GlobalSetting.isDebug = true;
        DebugContext.stageId = 9;
        // Stage 9 does not load, so after more than a minute the error message appears. A tap
        // closes it.
        Run("click Canvas/FirstTutorial/CloseButton", "click Canvas/NormalButton", "wait 2", "wait 61");
        Assert.True(Active("Canvas/ErrorMessage"));
        Assert.Equal("ステージ9を読み込むことができませんでした。", Text("Canvas/ErrorMessage/Panel/Text"));
        Run("tap 540 960", "wait 0.1");
        Assert.False(Active("Canvas/ErrorMessage"));

        // The next game makes its object pools anew.
        DebugContext.stageId = 1;
        Run("click Canvas/NormalButton", "wait 4");
        // The log must have no line about a duplicate object pool when the next game starts.
        Assert.DoesNotContain(log, l => l.Contains("重複オブジェクトプール生成"));
    }
}
