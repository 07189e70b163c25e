using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// The engine stand-in is one world: tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One test a job, played from the start through the example's commands.</summary>
public class JobTests
{
    protected Game game;

    /// <summary>
    /// Starts a new game and runs the commands ("; " between several in one string). Returns what
    /// was printed before the first show, then what each show printed.
    /// </summary>
    protected string[] Play(params string[] commands)
    {
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try
        {
            game = new Game();
            foreach (string command in commands.SelectMany(c => c.Split("; ")))
            {
                game.Run(command);
            }
        }
        finally
        {
            Console.SetOut(console);
        }
        return Regex.Split(output.ToString(), "(?m)^(?=scene )");
    }

    /// <summary>The number that follows the label in a show.</summary>
    protected static float Number(string show, string label) =>
        float.Parse(Regex.Match(show, Regex.Escape(label) + " (-?[0-9.]+)").Groups[1].Value, CultureInfo.InvariantCulture);

    [Fact]
    public void StartLevel()
    {
        var shows = Play("show", "wait 5.8; show", "wait 0.1; show");
        Assert.Contains("shown: videoPanel, splashScreen\n", shows[1]);
        Assert.Contains("music playing at 0 s, volume 0\n", shows[1]);
        Assert.Contains("splashScreen", shows[2]);
        Assert.Equal(0f, Number(shows[2], "speed"));
        Assert.DoesNotContain("splashScreen", shows[3]);
        Assert.Equal(29.86f, Number(shows[3], "speed"));
    }
}
