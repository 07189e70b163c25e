using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules the jobs rest on: their branches and the mistakes their code checks for.</summary>
public class RuleTests : Played
{
    const string ToSong2 = "wait 6; enter Center Level1End; click getSecondSong; wait 0.1";

    static string Times(int count, string commands) => string.Join("; ", Enumerable.Repeat(commands, count));

    [Fact]
    public void SetSavepoint()
    {
        var shows = Play(ToSong2, "enter Center Song2Savepoint1; enter Center Song2Savepoint2; hit Left Obstacle",
            "enter Center Song2Savepoint3; wait 4.3; show", "enter Center Song2Savepoint3; hit Right Obstacle; wait 4.3; show");
        // Ignored while wrecked: the reload is at the second savepoint, not the third.
        Assert.Contains("player x -5.36 z 181", shows[1]);
        Assert.Contains("shown: videoPanel\n", shows[1]);
        // Past z 3000 the video panel is gone.
        Assert.Contains("player x -5.36 z 317", shows[2]);
        Assert.Contains("shown: \n", shows[2]);

        // An unknown id shows the message and leaves the savepoint as it was.
        var manager = Object.FindObjectOfType<GManager>();
        Run("wait 1.4");
        manager.SetSavepoint("Song3.1");
        Assert.Equal(3170f, manager.restartPoint);
        Assert.Contains("SavepointUI: Savepoint Activated!", Run("show")[1]);

        // Scrub clears it even while wrecked.
        shows = Play("wait 6; enter Center Song1Savepoint0; hit Left Obstacle; tap Escape; click restartLevel; wait 0.1; show");
        Assert.Contains("player x -5.36 z 2.", shows[1]);
    }

    [Fact]
    public void MissedArrowCount()
    {
        var shows = Play(ToSong2, "enter Center MusicTrigger; enter Center ArrowCollider; enter Center ArrowCollider; show",
            "enter Center ArrowTrigger; " + Times(3, "wait 0.8; enter Center ArrowColliderSide") + "; show", "wait 0.8; enter Center ArrowCollider; show");
        Assert.Contains("InstructionsUI: Arrow Missed, Late!\n", shows[1]);
        Assert.Contains("InstructionsUI: Arrow Missed, Late! 3/3\n", shows[2]);
        Assert.Contains("textUI: BeatCrash!\nsubtextUI: Missed too many arrows\n", shows[3]);
    }

    [Fact]
    public void CheckSyncSongDrift()
    {
        var shows = Play("wait 6; enter Center Song1Beatsync1; show", "wait 0.2; enter Center Song1Beatsync1; show",
            "wait 0.2; enter Center Song1Beatsync1; show");
        Assert.Contains("music playing at 59.96 s, volume 0.22", shows[1]);
        Assert.Contains("music playing at 60.16 s", shows[2]);
        Assert.Contains("music playing at 59.96 s", shows[3]);
    }

    [Fact]
    public void LaneLimits()
    {
        var shows = Play("wait 6; " + Times(4, "tap LeftArrow; wait 0.2") + "; show", Times(7, "tap RightArrow; wait 0.2") + "; show");
        Assert.Contains("player x -14.36 z", shows[1]);
        Assert.Contains("player x 3.64 z", shows[2]);
    }

    [Fact]
    public void LevelEndMenus()
    {
        var shows = Play("wait 6; hit Left Obstacle; enter Center Level1End; show", "wait 4.3", ToSong2.Substring(7),
            "hit Right Obstacle; enter Center Level2End; show", "wait 4.3; enter Center Level2End; tap Escape; show",
            "click onGameWinSocialsClick; show", "click onBackClick; show");
        // Not won while wrecked.
        Assert.Contains("shown: videoPanel\n", shows[1]);
        Assert.Contains("shown: videoPanel\n", shows[2]);
        // No pause menu over the game-win menu; the socials menu leads back to it.
        Assert.Contains("shown: gamewinMenu, videoPanel\n", shows[3]);
        Assert.Contains("shown: socialsMenu, videoPanel\n", shows[4]);
        Assert.Contains("shown: gamewinMenu, videoPanel\n", shows[5]);
    }
}
