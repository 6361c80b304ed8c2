// Stands in for the game's scene: builds the objects src/ expects and runs frames by typed commands.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Each typed button name maps to the transform whose x scale decides whether it is shown, and
    /// to the action a press calls.
    /// </summary>
    static readonly Dictionary<string, (Transform button, Action press)> buttons = new();
    static ct_movement catcher;
    static updateScript ui;

    public static void Main()
    {
        Build();
        // Every line read is answered with a status line, until input ends or Application.quitting
        // is set.
        for (string line; !Application.quitting && (line = Console.ReadLine()) != null;) Console.WriteLine(Command(line));
    }

    static T Add<T>(string name) where T : Component, new() => new GameObject(name).AddComponent<T>();

    static Button Wire(string name, Action press, GameObject panel = null)
    {
        // With a panel, the Button is added to that panel, so yes and no share the updater's
        // transform and are shown or hidden with the prompt.
        var button = panel?.AddComponent<Button>() ?? Add<Button>(name);
        buttons[name] = (button.transform, press);
        return button;
    }

    public static void Build()
    {
        Engine.Reset();
        // The ball is kept out of the scene as a prefab; only copies made by Instantiate are
        // updated and listed as balls.
        var ball = new GameObject("ball", false);
        ball.transform.localScale = new Vector3(0.5f, 0.5f);
        ball.AddComponent<Rigidbody2D>();
        ball.AddComponent<ballCollision>();
        catcher = Add<ct_movement>("catching_thing");
        catcher.transform.position = new Vector3(0, -3.3f);
        catcher.transform.localScale = new Vector3(3, 0.5f);
        foreach (var g in new[] { ball, catcher.gameObject }) { g.AddComponent<SpriteRenderer>(); g.AddComponent<BoxCollider2D>(); }
        catcher.BallPrefab = ball;
        catcher.ScoreDisplay = Add<Text>("score");
        catcher.HighscoreDisplay = Add<Text>("highscore");
        ui = Add<updateScript>("ui");
        ui.updater = new GameObject("updater");
        ui.yes = Wire("yes", ui.yesClick, ui.updater);
        ui.no = Wire("no", ui.noClick, ui.updater);
        ui.resume = Wire("resume", ui.PauseGame);
        ui.quit = Wire("quit", catcher.QuitGame);
        Wire("pause", ui.PauseGame);
        Wire("start", catcher.StartGameButtonClick);
        Wire("left", catcher.StartGoingLeft);
        Wire("right", catcher.StartGoingRight);
        Wire("stop", catcher.Stop);
        // One frame with no key runs every Start before the first command.
        Engine.Frame(null, false);
    }

    static bool Shown(Transform t) => t.localScale.x != 0;
    static string At(Transform t) => $"({t.position.x:0.0}, {t.position.y:0.0})";

    public static string Command(string line)
    {
        var words = line.Split(' ');
        KeyCode? held = Enum.TryParse(words[0], out KeyCode key) ? key : null;
        if (buttons.TryGetValue(words[0], out var b)) { if (Shown(b.button)) b.press(); else Console.WriteLine(words[0] + " is hidden"); }
        // The second word is the frame count, one by default; the key counts as freshly pressed on
        // the first frame only, so "LeftArrow 6" gives one GetKeyDown and six frames of GetKey.
        for (int i = 0; i < (words.Length > 1 ? int.Parse(words[1]) : 1) && !Application.quitting; i++) Engine.Frame(held, i == 0);
        var balls = Engine.scene.Where(g => g.GetComponent<ballCollision>() != null).Select(g => At(g.transform));
        // The prompt is the updater panel that holds yes and no.
        var shown = new[] { ("prompt", ui.updater.transform), ("resume", ui.resume.transform), ("quit", ui.quit.transform) }.Where(s => Shown(s.Item2));
        return $"score {catcher.ScoreDisplay.text} | {catcher.HighscoreDisplay.text} | catcher {At(catcher.transform)} | balls {string.Join(" ", balls)}"
            + $" | time scale {Time.timeScale} | shown: {string.Join(" ", shown.Select(s => s.Item1))}";
    }
}
