using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// The engine stand-in is one world: tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays the game through the example's scenes and commands.</summary>
public abstract class Played
{
    /// <summary>
    /// The game is kept after Play so a test can read Ended.
    /// </summary>
    protected Game game;

    /// <summary>Starts a new game and runs the commands, as Run does.</summary>
    protected string[] Play(params string[] commands)
    {
        game = new Game();
        return Run(commands);
    }

    /// <summary>
    /// Runs the commands ("; " between several in one string). Returns what was printed before the
    /// first show, then what each show printed.
    /// </summary>
    protected string[] Run(params string[] commands)
    {
        var output = new StringWriter();
        var console = Console.Out;
        // Output is captured here and put back in the finally block, even when a command throws.
        Console.SetOut(output);
        try
        {
            // Each string may hold several commands separated by a semicolon and a space.
            foreach (string command in commands.SelectMany(c => c.Split("; ")))
            {
                game.Run(command);
            }
        }
        finally
        {
            Console.SetOut(console);
        }
        // The split keeps each scene line at the start of its part. Part 0 holds whatever came
        // before the first show, so shows[1] is the first show, and part 0 is empty when show is
        // the first command.
        return Regex.Split(output.ToString(), "(?m)^(?=scene )");
    }

    /// <summary>The number that follows the label in a show.</summary>
    protected static float Number(string show, string label) =>
        float.Parse(Regex.Match(show, Regex.Escape(label) + " (-?[0-9.]+)").Groups[1].Value, CultureInfo.InvariantCulture);
}

/// <summary>One test a job, played from the start.</summary>
public class JobTests : Played
{
    [Fact]
    public void StartLevel()
    {
        // The three shows run at frame 0, then 290 frames (5.8 s) later with the splash still up
        // and speed 0, then 5 frames later with the splash gone and speed 29.86.
        var shows = Play("show", "wait 5.8; show", "wait 0.1; show");
        Assert.Contains("shown: videoPanel, splashScreen\n", shows[1]);
        Assert.Contains("music playing at 0 s, volume 0\n", shows[1]);
        Assert.Contains("splashScreen", shows[2]);
        Assert.Equal(0f, Number(shows[2], "speed"));
        Assert.DoesNotContain("splashScreen", shows[3]);
        Assert.Equal(29.86f, Number(shows[3], "speed"));
    }

    [Fact]
    public void Steer()
    {
        // wait 6 is 300 frames. Each lane step is the 3 units between pieces, from -5.36 to -2.36
        // and back, and holding LeftArrow for 0.5 s still moves only one lane.
        var shows = Play("wait 6; tap RightArrow; wait 0.2; show", "hold LeftArrow; wait 0.5; show", "release LeftArrow; tap A; wait 0.2; show");
        Assert.Contains("player x -2.36 z", shows[1]);
        Assert.Contains("player x -5.36 z", shows[2]);
        Assert.Contains("player x -8.36 z", shows[3]);
    }

    [Fact]
    public void Catch()
    {
        // No frame runs between a contact command and the show after it, so each show sees the
        // colour left by the last message sent.
        var shows = Play("wait 6; enter Center RightArrow; tap LeftArrow; wait 0.2; exit Center RightArrow; show",
            "tap RightArrow; exit Center RightArrow; show", "wait 0.3; exit Center RightArrow; show", "enter Center Obstacle; show");
        Assert.Contains("centre colour 0.78 0.78 0.78 0.3", shows[1]);
        Assert.Contains("centre colour 0.67 0.9 0.85 0.8", shows[2]);
        Assert.Contains("centre colour 0.78 0.78 0.78 0.3", shows[3]);
        Assert.Contains("centre colour 0.67 0.9 0.85 0.8", shows[4]);
    }

    [Fact]
    public void MissedArrows()
    {
        var shows = Play("wait 6; enter Center ArrowCollider; enter Left ArrowPreCollider; show",
            "wait 0.8; enter Right ArrowPreCollider; show", "wait 1.6; show");
        // The count rises from 1/3 to 2/3 with the second miss, and the text is gone 1.6 s later.
        Assert.Contains("InstructionsUI: Arrow Missed, Late! 1/3\n", shows[1]);
        Assert.Contains("InstructionsUI: Arrow Missed, Early! 2/3\n", shows[2]);
        Assert.DoesNotContain("InstructionsUI", shows[3]);
    }

    [Fact]
    public void Crash()
    {
        var shows = Play("wait 6; hit Left Obstacle; tap RightArrow; wait 0.2; show", "wait 4.3; show");
        Assert.Contains("textUI: BeatCrash!", shows[1]);
        // After the crash, the RightArrow tap leaves Left at -5.36.
        Assert.Contains("player x -5.36 z", shows[1]);
        Assert.Contains("music stopped", shows[1]);
        Assert.Contains("wreck sound playing", shows[1]);
        Assert.DoesNotContain("BeatCrash!", shows[2]);
        Assert.Contains("music playing at 0.", shows[2]);
        // Number finds the player's z here, because the player line comes before camera z in a
        // show.
        Assert.True(Number(shows[2], "z") < 10f);
    }

    [Fact]
    public void Savepoints()
    {
        var shows = Play("wait 6; enter Center Song1Savepoint0; show", "wait 1.4; show", "hit Right Obstacle; wait 4.3; show");
        Assert.Contains("SavepointUI: Savepoint Activated!", shows[1]);
        // Entering the savepoint at about 6 s leaves the music at once at 59.98 s with volume
        // 0.22.
        Assert.Contains("music playing at 59.98 s, volume 0.22", shows[1]);
        Assert.DoesNotContain("SavepointUI", shows[2]);
        Assert.Contains("player x -2.36 z 167", shows[3]);
        // With the follow distance of -12 behind a player z that starts with 167, the camera's z
        // lands between 1655 and 1670.
        Assert.InRange(Number(shows[3], "camera z"), 1655f, 1670f);
        Assert.Contains("shown: videoPanel", shows[3]);
    }

    [Fact]
    public void Music()
    {
        var shows = Play("wait 6; enter Center MusicTrigger; enter Center Sync1; show", "enter Center BeatSync0; enter Center Query; wait 6; show");
        Assert.Contains("InstructionsUI: Left/Right to move, and catch the beat", shows[1]);
        Assert.Contains("music playing at 0 s, volume 0.22", shows[1]);
        // The 3.88 is a bare line printed by the scripts. 300 frames later the music stands at
        // 9.88 s, which is 3.88 plus the 6 s waited, since contact commands run no frame.
        Assert.Contains("\n3.88\n", shows[1]);
        Assert.DoesNotContain("InstructionsUI", shows[2]);
        Assert.Contains("music playing at 9.88 s", shows[2]);
    }

    [Fact]
    public void Pause()
    {
        var shows = Play("wait 6; tap Escape; wait 1; click restartScene; show", "tap Escape; wait 0.1; show",
            "tap Escape; click closeMenu; wait 0.1; show");
        // The not-clickable message is printed before the first show, so it lands in part 0.
        Assert.Contains("cursor shown", shows[0] + shows[1]);
        Assert.Contains("restartScene is not clickable", shows[0]);
        Assert.Contains("shown: mainMenu, videoPanel", shows[1]);
        Assert.Contains("music paused at 6 s", shows[1]);
        Assert.Contains("speed 0\n", shows[1]);
        Assert.Contains("cursor hidden", shows[2]);
        Assert.Contains("shown: videoPanel\n", shows[2]);
        // The music plays on through the Escape tap and the 0.1 s wait, which is 2 + 5 = 7 frames,
        // giving 6 + 0.14 = 6.14 s.
        Assert.Contains("music playing at 6.14 s", shows[2]);
        Assert.Contains("speed 29.86", shows[2]);
        Assert.Contains("shown: videoPanel\n", shows[3]);
        Assert.Contains("speed 29.86", shows[3]);
    }

    [Fact]
    public void RestartAndQuit()
    {
        var shows = Play("wait 6; enter Center Song1Savepoint0; tap Escape; click restartScene; wait 0.1; show",
            "tap Escape; click restartLevel; wait 0.1; show", "tap Escape; click quitGame");
        // restartScene returns to the savepoint's lane and z, restartLevel returns to the start
        // lane near z 0, and quitGame ends the game through Application.Quit.
        Assert.Contains("player x -2.36 z 167", shows[1]);
        Assert.True(Number(shows[2], "z") < 3f);
        Assert.Contains("player x -5.36", shows[2]);
        Assert.True(game.Ended);
    }

    [Fact]
    public void Socials()
    {
        var shows = Play("wait 6; tap Escape; click onSocialsClick; show",
            "click openTwitter; click openYoutube; click openTiktok; click openFacebook; click onBackClick; show");
        // Each social button prints its address through the stub's OpenURL in click order, and
        // onBackClick brings the main menu back.
        Assert.Contains("shown: socialsMenu, videoPanel", shows[1]);
        Assert.Contains("open URL https://twitter.com/sample_studio\nopen URL https://www.youtube.com/@sample_studio\n"
            + "open URL https://www.tiktok.com/@sample_studio\nopen URL https://www.facebook.com/samplestudio\n", shows[1]);
        Assert.Contains("shown: mainMenu, videoPanel", shows[2]);
    }

    [Fact]
    public void LevelEnds()
    {
        var shows = Play("wait 6; enter Center Level1End; tap Escape; show", "click getSecondSong; wait 0.1; show", "enter Center Level2End; show");
        // After Level1End the show expects the next-level menu, the cheer and a camera that has
        // stopped. getSecondSong loads Song2 at the end of a frame, where the speed is 29.64.
        Assert.Contains("shown: nextLevelMenu, videoPanel", shows[1]);
        Assert.Contains("cheer playing", shows[1]);
        Assert.Contains("not following", shows[1]);
        Assert.Contains("scene Song2", shows[2]);
        Assert.Contains("speed 29.64", shows[2]);
        Assert.Contains("shown: videoPanel\n", shows[2]);
        Assert.Contains("shown: gamewinMenu, videoPanel", shows[3]);
        Assert.Contains("cheer playing", shows[3]);
    }

    [Fact]
    public void Scenery()
    {
        var shows = Play("wait 6; enter Center CarRow2Trigger; enter Center ShipAnimationTrigger; enter Center FogTrigger; show",
            "enter Center ShipAnimationStop; enter Center PlaneB-Pullback; enter Panel PlaneAStop; enter Center StopFollowing; wait 1; show",
            "enter Center FogOff; show", "enter Center FogTrigger; enter Center FogColorBlack; show");
        Assert.Contains("CarRow2 plays CarRow2\nChildShipsRight plays ChildShipsRight\nChildShipsLeft plays ChildShipsLeft", shows[1]);
        Assert.Contains("fog on, density 0.02", shows[1]);
        Assert.Contains("following", shows[1]);
        // Number(show, "z") is the player's z, so this checks that the panel stays 54.4 ahead of
        // the player, to one decimal.
        Assert.Equal(54.4f, Number(shows[1], "panel z") - Number(shows[1], "z"), 1);
        Assert.DoesNotContain("ChildShips", shows[2]);
        Assert.Contains("PanelB plays PanelPullback", shows[2]);
        Assert.Contains("fog on, density 0.007, colour 0 0 0 0.8", shows[2]);
        Assert.Contains("not following", shows[2]);
        // After StopFollowing and PlaneAStop, neither the camera nor the panel moves during the
        // second that is waited.
        Assert.Equal(Number(shows[1], "camera z"), Number(shows[2], "camera z"));
        Assert.Equal(Number(shows[1], "panel z"), Number(shows[2], "panel z"));
        Assert.Contains("fog off", shows[3]);
        // FogTrigger again gives density 0.02, and FogColorBlack now gives an alpha of 1 instead
        // of the 0.8 seen before.
        Assert.Contains("fog on, density 0.02, colour 0 0 0 1", shows[4]);
    }
}
