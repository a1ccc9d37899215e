// The text view: prints what the scripts have set on the objects of the scene. Legend in the README.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class View
{
    public static string Show()
    {
        var view = new StringBuilder();
        view.AppendLine("scene: " + SceneManager.GetActiveScene().name);
        // Each section depends on a marker object: LightCalcurater marks a stage and
        // StageChoiceManager marks the stage choice. Title has neither, so it shows only the
        // settings and the sounds.
        if (GameObject.Find("LightCalcurater") != null)
        {
            Stage(view);
        }
        if (GameObject.Find("StageChoiceManager") != null)
        {
            StageChoice(view);
        }
        // With no TransitionManager instance, settings is null and the settings line is skipped.
        Transform settings = TransitionManager.Instance?.transform.Find("Group_Settings");
        if (settings != null && settings.GetComponent<CanvasGroup>().alpha > 0)
        {
            view.AppendLine($"settings: BGM {Slider(settings, "Slider_BGM")}  SE {Slider(settings, "Slider_SE")}  " +
                            $"clears {Tmp(settings, "Text_Clear")}  moves {Tmp(settings, "Text_Move")}");
        }
        var sounds = new List<string>();
        foreach (AudioSource source in Object.FindObjectsOfType<AudioSource>())
        {
            sounds.AddRange(source.played.Select(c => c.name));
            // Clearing after reading makes each Show list only the clips played since the previous
            // Show.
            source.played.Clear();
        }
        view.AppendLine("sounds: " + string.Join(", ", sounds));
        return view.ToString();
    }

    static void Stage(StringBuilder view)
    {
        Vector2Int size = GameObject.Find("GameManagers").GetComponent<StageInfo>().size;
        Transform lightTexts = GameObject.Find("TEST_LIC").transform;
        var player = GameObject.Find("Player").GetComponent<PlayerController>();
        Transform torchParent = GameObject.Find("TorchParent").transform;
        var marks = new Dictionary<Vector2Int, char>();
        // Later marks overwrite earlier ones, so a torch wins over an enemy and both win over the
        // goal on a shared cell.
        marks[Cell(GameObject.Find("Goal").transform)] = 'G';
        Transform enemies = GameObject.Find("EnemyChecker").transform;
        for (int i = 0; i < enemies.childCount; i++)
        {
            marks[Cell(enemies.GetChild(i))] = 'E';
        }
        // Only direct children of TorchParent count; a TorchInfo nested deeper is not marked.
        foreach (TorchInfo torch in torchParent.GetComponentsInChildren<TorchInfo>().Where(t => t.transform.parent == torchParent))
        {
            marks[Cell(torch.transform)] = 'T';
        }
        Vector2Int playerCell = Cell(player.transform);
        Vector3 facing = player.transform.forward;
        // The larger of the horizontal parts of forward decides the mark: a yaw of 90 gives (1, 0,
        // 0), shown as '>', and 180 gives (0, 0, -1), shown as 'v'. A tie goes to the z branch.
        char facingMark = System.Math.Abs(facing.x) > System.Math.Abs(facing.z) ? (facing.x > 0 ? '>' : '<') : (facing.z > 0 ? '^' : 'v');

        // Rows run from the highest z down, so north is printed at the top.
        for (int y = size.y - 1; y >= 0; y--)
        {
            var row = new StringBuilder($"{y} |");
            for (int x = 0; x < size.x; x++)
            {
                var cell = new Vector2Int(x, y);
                string light = lightTexts.Find($"LightIntensityText{x}-{y}").GetComponent<Text>().text;
                // Each cell takes three characters: the light text or "?", the player's facing or
                // '.', then the object mark or '.'. For example, "2.E" is an enemy on a cell lit
                // 2.
                row.Append(' ').Append(light.Length > 0 ? light : "?");
                row.Append(cell == playerCell ? facingMark : '.');
                row.Append(marks.TryGetValue(cell, out char mark) ? mark : '.');
            }
            view.AppendLine(row.ToString());
        }
        // The header puts each x under its cell.
        view.AppendLine("   " + string.Concat(Enumerable.Range(0, size.x).Select(x => $"  {x} ")));
        view.AppendLine("hand: " + (player.takingTorch ? player.takingTorch.name : "empty"));

        foreach (WallInfo wall in Object.FindObjectsOfType<WallInfo>().Where(w => w.wallType == WallType.MagicMirror))
        {
            // Reading Renderer.material gives the renderer its own copy the first time it is read.
            view.AppendLine($"magic mirror {wall.name}: {wall.GetComponent<Renderer>().material.name.ToLowerInvariant()}");
        }
        foreach (LineRenderer line in Object.FindObjectsOfType<LineRenderer>())
        {
            IEnumerable<string> points = Enumerable.Range(0, line.positionCount).Select(i => line.GetPosition(i))
                .Select(p => string.Format(CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00})", p.x, p.z));
            view.AppendLine($"sight {line.transform.parent.name}: {string.Join(" -> ", points)}");
        }
        // A wall counts as hidden when its renderer is disabled.
        IEnumerable<string> hidden = Object.FindObjectsOfType<WallInfo>().Where(w => !w.GetComponent<Renderer>().enabled).Select(w => w.name);
        view.AppendLine("hidden walls: " + string.Join(", ", hidden));
        view.AppendLine("camera: " + GameObject.Find("Main Camera").transform.position);
        view.AppendLine("prompt: " + GameObject.Find("Text_LightPick").GetComponent<TextMeshProUGUI>().text.Replace("\n", " | "));
        view.AppendLine("key help: " + (GameObject.Find("UI_KeyInfo").GetComponent<CanvasGroup>().alpha > 0 ? "shown" : "hidden"));

        Transform result = GameObject.Find("UI_Result").transform;
        if (result.GetComponent<CanvasGroup>().alpha > 0)
        {
            // Lists which of the two result buttons are active.
            string button = string.Join(" ", new[] { "Button_Next", "Button_Retry" }.Where(b => result.Find(b).gameObject.activeSelf));
            view.AppendLine($"result: {Tmp(result, "Text_Result")} {Tmp(result, "Text_StageID")} [{button}]");
        }
    }

    static void StageChoice(StringBuilder view)
    {
        // Button_Stage has no Image of its own, so this yields the stage buttons in the order they
        // were made.
        IEnumerable<string> buttons = GameObject.Find("Button_Stage").GetComponentsInChildren<Image>().Select(i => i.name + ":" + ColorName(i.color));
        view.AppendLine("stage buttons: " + string.Join(" ", buttons));
        view.AppendLine("indicator: " + GameObject.Find("StageIndicater").GetComponentInChildren<TextMeshProUGUI>().text);
        GameObject start = GameObject.Find("Button_Start");
        view.AppendLine($"start: {start.GetComponentInChildren<TextMeshProUGUI>().text} ({ColorName(start.GetComponent<Image>().color)})");
        StageManager map = GameObject.Find("StageManager").GetComponent<StageManager>();
        IEnumerable<GameObject> shown = new[] { map.st2, map.st3, map.st4 }.Where(s => s.activeSelf);
        view.AppendLine("stage map: " + string.Join(" ", shown.Select(s => s.name)));
    }

    /// <summary>
    /// Rounds the world position to a grid cell: (5.4, 0, 2.6) gives (5, 3).
    /// </summary>
    static Vector2Int Cell(Transform t) => new Vector2Int(Mathf.RoundToInt(t.position.x), Mathf.RoundToInt(t.position.z));

    /// <summary>
    /// Colours other than white and gray print their raw values.
    /// </summary>
    static string ColorName(Color c) => c == Color.white ? "white" : c == Color.gray ? "gray" : c.ToString();

    static string Tmp(Transform parent, string name) => parent.Find(name).GetComponent<TextMeshProUGUI>().text;

    static string Slider(Transform parent, string name) =>
        parent.Find(name).GetComponent<UnityEngine.UI.Slider>().value.ToString(CultureInfo.InvariantCulture);
}
