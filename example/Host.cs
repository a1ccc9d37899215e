// The host's loop: starts a scene, then turns each typed command into a key press, a click or a
// slider move, and runs the engine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
    /// <summary>
    /// Each typed word here stands for a key; the first word is matched against these before the
    /// click, slider and wait forms are tried.
    /// </summary>
    static readonly Dictionary<string, KeyCode> keys = new Dictionary<string, KeyCode>
    {
        ["w"] = KeyCode.W, ["a"] = KeyCode.A, ["s"] = KeyCode.S, ["d"] = KeyCode.D,
        ["left"] = KeyCode.LeftArrow, ["right"] = KeyCode.RightArrow, ["enter"] = KeyCode.Return,
        ["space"] = KeyCode.Space, ["z"] = KeyCode.Z, ["x"] = KeyCode.X,
    };

    public static void Start(string scene)
    {
        Engine.Reset();
        Scenes.Register();
        // A scene load goes to the engine as the input of a one-second run, the same way Command
        // hands over a key press, click or slider move.
        Engine.Run(1, () => SceneManager.LoadSceneAsync(scene));
    }

    public static void Command(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Every non-empty line runs the engine for one second by default; only a wait changes the
        // span, and it sets no input.
        float seconds = 1;
        Action input = null;
        if (words.Length == 0)
        {
            return;
        }
        if (keys.TryGetValue(words[0], out KeyCode key))
        {
            input = () => Input.Press(key);
        }
        else if (words[0] == "click" && words.Length == 2 && Reachable<Button>(words[1]) is Button button)
        {
            // A click needs exactly one name after it, and Reachable must find that button;
            // otherwise the line falls through to "not done".
            input = button.onClick.Invoke;
        }
        else if (words[0] == "slider" && words.Length == 3 && Reachable<Slider>(words[1]) is Slider slider)
        {
            // The number is parsed inside the lambda, so it is read when the engine runs the
            // input, not while the command is split.
            input = () => slider.value = float.Parse(words[2], CultureInfo.InvariantCulture);
        }
        else if (words[0] == "wait" && words.Length == 2)
        {
            seconds = float.Parse(words[1], CultureInfo.InvariantCulture);
        }
        else
        {
            Console.Error.WriteLine("not done: " + line);
        }
        // An unknown command also gets here, so it still advances the engine by one second, with a
        // null input.
        Engine.Run(seconds, input);
    }

    // The active widget of that name that the pointer reaches: no CanvasGroup above it stops rays.
    static T Reachable<T>(string name) where T : Component =>
        UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.name == name && Reaches(c.transform));

    /// <summary>
    /// Null means the walk has passed the root, so it succeeds. A CanvasGroup with blocksRaycasts
    /// false anywhere up the chain fails it: a button under UI_Result, which Scenes hides that way,
    /// is not reachable while it stays so.
    /// </summary>
    static bool Reaches(Transform t) => t == null || ((t.GetComponent<CanvasGroup>()?.blocksRaycasts ?? true) && Reaches(t.parent));
}
