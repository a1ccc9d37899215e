using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the game through the host, as a player types it, with a PlayerPrefs file and a
// stage layout of its own.
public abstract class GameTest : IDisposable
{
    static readonly List<(float, float, WallType, Corner)> walls;
    static readonly List<(int, int, float, int)> torches;
    static readonly List<(int, int, float)> enemies;

    // Keeps the example's layout before any test changes it.
    static GameTest()
    {
        walls = Scenes.Walls.ToList();
        torches = Scenes.Torches.ToList();
        enemies = Scenes.Enemies.ToList();
    }

    protected readonly string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");

    protected GameTest() => PlayerPrefs.path = prefs;

    public void Dispose()
    {
        Engine.Reset();
        Layout(walls.ToArray(), torches.ToArray(), enemies.ToArray());
        Scenes.PlayerStart = new Vector2Int(0, 0);
        Scenes.GoalCell = new Vector2Int(6, 3);
        File.Delete(prefs);
    }

    // A stage of the rule test's own: these walls inside the ring, torches and enemies.
    protected static void Layout((float, float, WallType, Corner)[] walls, (int, int, float, int)[] torches, params (int, int, float)[] enemies)
    {
        Scenes.Walls.Clear();
        Scenes.Walls.AddRange(walls);
        Scenes.Torches.Clear();
        Scenes.Torches.AddRange(torches);
        Scenes.Enemies.Clear();
        Scenes.Enemies.AddRange(enemies);
    }

    // Writes the PlayerPrefs file as an earlier run left it.
    protected void Saved(string lines) => File.WriteAllText(prefs, lines.Replace(' ', '\t'));

    protected static void Start(string scene) => Host.Start(scene);

    protected static void Do(params string[] commands)
    {
        foreach (string command in commands)
        {
            Host.Command(command);
        }
    }

    protected static T Get<T>(string name) => GameObject.Find(name).GetComponent<T>();

    protected static string Text(string name) => Get<TextMeshProUGUI>(name).text;

    protected static PlayerController Player => Get<PlayerController>("Player");

    protected static Vector2Int PlayerCell =>
        new Vector2Int(Mathf.RoundToInt(Player.transform.position.x), Mathf.RoundToInt(Player.transform.position.z));

    protected static int[,] Light => Get<LightCalcurater>("LightCalcurater").lightIntensities;

    // The light values, north row first, as the README draws them.
    protected static string LightRows()
    {
        int[,] light = Light;
        return string.Join("\n", Enumerable.Range(0, light.GetLength(1)).Reverse()
            .Select(y => string.Concat(Enumerable.Range(0, light.GetLength(0)).Select(x => light[x, y]))));
    }

    // An enemy's sight line on the floor plan, as its LineRenderer holds it.
    protected static string Sight(string enemy)
    {
        var line = GameObject.Find(enemy).transform.GetChild(1).GetComponent<LineRenderer>();
        return string.Join(" ", Enumerable.Range(0, line.positionCount).Select(i => line.GetPosition(i))
            .Select(p => FormattableString.Invariant($"{p.x:0.00},{p.z:0.00}").Replace("-0.00", "0.00")));
    }

    protected static void AssertVector(Vector3 expected, Vector3 actual)
    {
        Assert.True((expected - actual).magnitude < 0.01f, $"expected {expected}, got {actual}");
    }
}
