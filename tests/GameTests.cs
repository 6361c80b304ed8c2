/*
 * xUnit tests that play the game by feeding typed commands to Program's Build and Command, then
 * check the status line or the captured console log. A static constructor starts an HttpListener
 * on a local port that answers every request with the served string, which the WWW stub reaches
 * when GAME_SERVER is set. Start sets the platform and server variables, rebuilds the scene and
 * runs one frame. The tests share the static Engine, the environment variables and served, and
 * xUnit runs the tests of one class one after another.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;
using static Program;

public class GameTests
{
    const string Server = "http://127.0.0.1:8127";
    /// <summary>
    /// Read by the listener on each request; a test that changes it sets it back afterwards.
    /// </summary>
    static string served = "2.0";
    readonly StringWriter log = new();

    static GameTests()
    {
        var listener = new HttpListener();
        listener.Prefixes.Add(Server + "/");
        listener.Start();
        Task.Run(() =>
        {
            while (true)
                using (var response = listener.GetContext().Response) response.OutputStream.Write(System.Text.Encoding.UTF8.GetBytes(served));
        });
    }

    public GameTests()
    {
        // Each test gets a fresh, empty temp file for PlayerPrefs, so the highscore starts at 0.
        Environment.SetEnvironmentVariable("GAME_PREFS", Path.GetTempFileName());
        Console.SetOut(log);
    }

    static string Start(string platform = null, string server = null)
    {
        Environment.SetEnvironmentVariable("GAME_PLATFORM", platform);
        Environment.SetEnvironmentVariable("GAME_SERVER", server);
        Build();
        // "wait" is neither a button nor a KeyCode, so it only runs one frame with no key held.
        return Command("wait");
    }

    static GameObject[] Balls => Engine.scene.Where(g => g.name == "ball(Clone)").ToArray();

    // Moves the catcher to x, then runs up to 89 frames after the newest ball's spawn.
    static string MoveTo(float x, int framesSinceSpawn = 0)
    {
        float dx = x - GameObject.Find("catching_thing").transform.position.x;
        // The catcher moves 2.5 units in 6 frames, so one unit takes 2.4 frames; a move of dx =
        // -2.5 gives 6 frames of LeftArrow.
        int frames = (int)Math.Round(Math.Abs(dx) * 2.4);
        Command((dx < 0 ? "LeftArrow " : "RightArrow ") + frames);
        // The move and the wait together come to 89 frames minus those already run since the
        // spawn: 6 frames of moving leave a wait of 83.
        return Command("wait " + (89 - framesSinceSpawn - frames));
    }

    [Fact]
    public void StartOrSpaceBeginsOneRoundWithABallAtOnce()
    {
        Start();
        Command("start");
        Command("Space");
        Command("start");
        var ball = Assert.Single(Balls).transform.position;
        Assert.InRange(ball.y, 4.9, 5);
        // Enumerable.Range(-8, 16) gives the whole numbers from -8 through 7.
        Assert.Contains(ball.x, Enumerable.Range(-8, 16).Select(x => (float)x));
    }

    [Fact]
    public void ArrowsAndButtonsMoveTheCatcherWhichWrapsAtTheEdge()
    {
        Start();
        // Six held frames from x = 0 give -2.5, the rate MoveTo relies on.
        Assert.Contains("catcher (-2.5, -3.3)", Command("LeftArrow 6"));
        Command("right 5");
        Assert.Contains("catcher (0.0, -3.3)", Command("stop"));
        Assert.Contains("catcher (11.0, -3.3)", Command("LeftArrow 27"));
    }

    [Fact]
    public void ACatchScoresAndSpeedsUpLaterBallsAndAMissEndsTheRoundSavingOnlyABeatenHighscore()
    {
        Start();
        Command("Space");
        Assert.StartsWith("score 1 | Highscore: 0 |", MoveTo(Balls[0].transform.position.x));
        Assert.Empty(Balls);
        Command("wait");
        Assert.Equal(1.3f, Assert.Single(Balls).GetComponent<Rigidbody2D>().gravityScale, 0.001f);
        // One frame has already run since this ball spawned, and the catcher moves away from it so
        // that it is missed.
        Assert.StartsWith("score 0 | Highscore: 1 |", MoveTo(-10.5f, 1));
        Assert.Contains("balls  |", Command("wait 200"));
        Command("Space");
        Assert.Equal(1.25f, Balls[0].GetComponent<Rigidbody2D>().gravityScale);
        MoveTo(-10.5f);
        Assert.Contains("Highscore: 1", Start());
    }

    [Fact]
    public void PauseFreezesTheGameUntilResumed()
    {
        Start();
        Command("Space");
        var paused = Command("Escape");
        Assert.EndsWith("time scale 0 | shown: resume quit", paused);
        // With a time scale of 0, 200 frames of LeftArrow leave the status line unchanged.
        Assert.Equal(paused, Command("LeftArrow 200"));
        Assert.EndsWith("time scale 1 | shown: ", Command("resume"));
    }

    [Fact]
    public void QuitEndsTheProgram()
    {
        // The first quit is hidden, Escape pauses and shows quit, and the second quit ends the
        // loop, so the last Escape is never read.
        Console.SetIn(new StringReader("quit\nEscape\nquit\nEscape\n"));
        Main();
        Assert.EndsWith("time scale 0 | shown: resume quit", log.ToString().Trim());
    }

    [Fact]
    public void AnotherVersionShowsThePromptWhoseYesOpensThePlatformsDownload()
    {
        Assert.EndsWith("shown: prompt", Start("Android", Server));
        Command("yes");
        Assert.EndsWith("shown: ", Command("no"));
        Start("WindowsPlayer", Server);
        Command("yes");
        // After the data path changes, a yes on Windows is expected to log the setup download
        // instead of the zip.
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", "C:/BallCatch_Data");
        Command("yes");
        Assert.Matches("(?s)download/BallCatch_2.0.apk.*download/BallCatch%202.0%20Windows.zip.*download/BallCatch_2.0_setup.exe", log.ToString());
    }

    [Fact]
    public void ThePromptStaysHiddenOnTheSameVersionOrWebGLWhichHasNoQuit()
    {
        Assert.EndsWith("shown: ", Start("WebGLPlayer", Server));
        Assert.EndsWith("shown: resume", Command("pause"));
        // The server reports the same version as the default 1.0, so no prompt appears.
        served = "1.0";
        Assert.EndsWith("shown: ", Start("Android", Server));
        served = "2.0";
    }
}
