// The scenes, built in code as the engine would load them from scene files: objects, their
// components and fields, and the events wired to their handlers. The stage layout is drawn in the
// README.
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Register derives the builder names Stage01 to Stage29 from this count, and StageChoice makes
    /// one stage button for each.
    /// </summary>
    public const int StageCount = 29;
    /// <summary>
    /// Width on x by depth on z, in cells. The outer ring of walls, the ground tiles and the light
    /// texts are laid over this grid, and StageInfo receives it as its size.
    /// </summary>
    public static readonly Vector2Int StageSize = new Vector2Int(7, 5);

    // The layout; rule tests may change it before a stage is built.
    public static Vector2Int PlayerStart = new Vector2Int(0, 0);
    /// <summary>
    /// The y of these Vector2Int values is the z cell, as Cell(PlayerStart.x, PlayerStart.y) shows.
    /// </summary>
    public static Vector2Int GoalCell = new Vector2Int(6, 3);

    // The walls inside the outer ring: a half cell on x or z stands on an edge, whole cells hold a
    // corner mirror.
    public static readonly List<(float x, float z, WallType type, Corner corner)> Walls = new List<(float, float, WallType, Corner)>
    {
        (1.5f, 4, WallType.Glass, Corner.None),
        (5.5f, 4, WallType.Mirror, Corner.None),
        (4.5f, 1, WallType.MagicMirror, Corner.None),
        (3, 0, WallType.Mirror, Corner.Ｚ),
    };

    // Cell, facing in degrees (0 north, 90 east) and strength.
    public static readonly List<(int x, int z, float facing, int strength)> Torches = new List<(int, int, float, int)>
    {
        (1, 0, 90, 4),
        (5, 2, 180, 3),
    };

    /// <summary>
    /// Cell and facing in degrees, as for torches, but with no strength.
    /// </summary>
    public static readonly List<(int x, int z, float facing)> Enemies = new List<(int, int, float)>
    {
        (0, 4, 90),
        (6, 1, 270),
    };

    // The project's assets.
    static readonly Material glass = new Material("Glass"), wall = new Material("Wall"), mirror = new Material("Mirror");
    static readonly Material ground = new Material("Ground"), flashlight = new Material("Flashlight");
    static readonly AudioClip bgm = new AudioClip("bgm"), bgmClear = new AudioClip("bgm_clear"), click = new AudioClip("click");
    static readonly AudioClip walk = new AudioClip("walk"), start = new AudioClip("start"), clear = new AudioClip("clear");

    /// <summary>
    /// Host.Start calls this after Engine.Reset and before the first load, so that each scene name
    /// has a builder by the time it is loaded.
    /// </summary>
    public static void Register()
    {
        SceneManager.builders["Title"] = Title;
        SceneManager.builders["StageChoice"] = StageChoice;
        for (int id = 1; id <= StageCount; id++)
        {
            // The "00" format pads the number: stage 7 gives "Stage07". All stages share one
            // builder, and Stage reads the id back from the scene name.
            SceneManager.builders["Stage" + id.ToString("00")] = Stage;
        }
    }

    static void Title()
    {
        TransitionPrefab();
        Add<Camera>(Make("Main Camera"));
        SceneButton("Button_Play", "StageChoice");
        SceneButton("Button_Settings", "Settings");
    }

    static void StageChoice()
    {
        TransitionPrefab();
        Add<Camera>(Make("Main Camera"));
        var manager = Add<StageChoiceManager>(Make("StageChoiceManager"));
        GameObject stageButtons = Make("Button_Stage");
        for (int stage = 1; stage <= StageCount; stage++)
        {
            GameObject button = Make(stage.ToString(), stageButtons);
            Add<Image>(button);
            // The copy gives each lambda its own stage number. A C# for loop shares one variable,
            // so capturing stage directly would make every button report 30, its value after the
            // loop.
            int chosen = stage;
            Add<Button>(button).onClick.AddListener(() => manager.OnStageSelected(chosen));
        }
        GameObject startButton = Make("Button_Start");
        Add<Image>(startButton);
        Add<TextMeshProUGUI>(Make("Text", startButton));
        Add<Button>(startButton).onClick.AddListener(manager.OnStartButtonDown);
        Add<TextMeshProUGUI>(Make("Text", Make("StageIndicater")));
        // A null target leaves the SceneChanger's target field as the component sets it.
        SceneButton("Button_Title", null);

        var map = Add<StageManager>(Make("StageManager"));
        map.st2 = Make("st2", map.gameObject);
        map.st3 = Make("st3", map.gameObject);
        map.st4 = Make("st4", map.gameObject);
        // The three map parts start inactive; View lists under "stage map" only the ones that are
        // active.
        map.st2.SetActive(false);
        map.st3.SetActive(false);
        map.st4.SetActive(false);
    }

    static void Stage()
    {
        string sceneName = SceneManager.GetActiveScene().name;
        TransitionPrefab();
        GameObject managers = Make("GameManagers");
        // The id comes from the name, for example "Stage12" minus "Stage" gives 12, so this needs
        // the active scene name to be set before the builder runs.
        Add<StageInfo>(managers, "id", int.Parse(sceneName.Substring("Stage".Length)), "size", StageSize);
        var saveManager = Add<SaveManager>(managers);

        GameObject playerObject = Make("Player", null, Cell(PlayerStart.x, PlayerStart.y));
        // posV2I is given the same cell as the player's transform, so the grid position and the
        // world position start out in agreement.
        var player = Add<PlayerController>(playerObject, "posV2I", PlayerStart);
        Add<Animator>(playerObject);
        Add<BoxCollider>(playerObject).size = new Vector3(0.5f, 1, 0.5f);
        // The camera is made a child of the player.
        GameObject cameraObject = Make("Main Camera", playerObject);
        Add<Camera>(cameraObject);
        var cameraMove = Add<Camera_Move>(cameraObject, "coverLayerNameList_", new List<string> { "Default" });
        Make("Character1_RightHand", playerObject);
        Make("Goal", null, Cell(GoalCell.x, GoalCell.y));

        var torchManager = Add<TorchManager>(Make("TorchParent"));
        for (int i = 0; i < Torches.Count; i++)
        {
            var (x, z, facing, strength) = Torches[i];
            // Torches are named from one, in list order: Torch1, Torch2.
            GameObject torch = Make("Torch" + (i + 1), torchManager.gameObject, Cell(x, z), facing);
            Add<TorchInfo>(torch, "strength", strength);
            Add<MeshRenderer>(Make("Flashlight", torch)).material = flashlight;
        }

        GameObject wallParent = Make("WallParent");
        var walls = new List<(float x, float z, WallType type, Corner corner)>();
        // The outer ring stands on the half-cell edges just outside the grid. For 7 by 5 that is
        // 14 walls at z -0.5 and 4.5, plus 10 at x -0.5 and 6.5, making 24; the 4 inner walls
        // bring it to 28.
        for (int x = 0; x < StageSize.x; x++)
        {
            walls.Add((x, -0.5f, WallType.Normal, Corner.None));
            walls.Add((x, StageSize.y - 0.5f, WallType.Normal, Corner.None));
        }
        for (int z = 0; z < StageSize.y; z++)
        {
            walls.Add((-0.5f, z, WallType.Normal, Corner.None));
            walls.Add((StageSize.x - 0.5f, z, WallType.Normal, Corner.None));
        }
        walls.AddRange(Walls);
        foreach (var (x, z, type, corner) in walls)
        {
            // Corner mirrors stand diagonally in their cell: Ｚ turns them -45 degrees, Ｎ +45, and
            // all other walls keep 0.
            float turn = corner == Corner.Ｚ ? -45 : corner == Corner.Ｎ ? 45 : 0;
            GameObject wallObject = Make("Wall", wallParent, new Vector3(x, 0, z), turn);
            // The materials are passed in the order glass, wall, mirror.
            Add<WallInfo>(wallObject, "wallType", type, "corner", corner, "materials", new[] { glass, wall, mirror });
            // A corner gets a collider as long as a cell's diagonal (1.414, about √2). A
            // fractional x, such as 1.5 or -0.5, stands between columns and is thin on x;
            // otherwise the wall is thin on z. For example, (1.5, 4) gets (0.1, 1, 1) and (3,
            // -0.5) gets (1, 1, 0.1).
            Add<BoxCollider>(wallObject).size = corner != Corner.None ? new Vector3(1.414f, 1, 0.1f)
                                               : x % 1 != 0 ? new Vector3(0.1f, 1, 1) : new Vector3(1, 1, 0.1f);
            Add<MeshRenderer>(wallObject);
            Make("Frame", wallObject);
        }

        GameObject groundParent = Make("GroundParent");
        Add<LightUpGround>(groundParent, "materials", new[] { ground });
        for (int x = 0; x < StageSize.x; x++)
        {
            for (int z = 0; z < StageSize.y; z++)
            {
                // Each tile sits half a unit below its cell and is named Ground{x}-{z}.
                Add<MeshRenderer>(Make($"Ground{x}-{z}", groundParent, new Vector3(x, -0.5f, z)));
            }
        }

        var lightCalcurater = Add<LightCalcurater>(Make("LightCalcurater"));
        var enemyChecker = Add<EnemyChecker>(Make("EnemyChecker"));
        for (int i = 0; i < Enemies.Count; i++)
        {
            // Enemies are children of EnemyChecker; View takes every child of it as an enemy cell.
            GameObject enemy = Make("Enemy" + (i + 1), enemyChecker.gameObject, Cell(Enemies[i].x, Enemies[i].z), Enemies[i].facing);
            Make("Model", enemy);
            // View prints each LineRenderer as a "sight" labelled with its parent's name, which
            // here is the enemy.
            Add<LineRenderer>(Make("Line", enemy));
        }
        var input = Add<InputManager>(Make("InputManager"));

        var ui = Add<UIManager>(Make("UIManager"));
        GameObject result = Make("UI_Result", ui.gameObject);
        // Hidden with blocksRaycasts off, so Host.Reachable refuses Button_Next and Button_Retry
        // while this holds.
        Hide(Add<CanvasGroup>(result));
        SceneButton("Button_Next", "Next", result);
        // The retry button is kept so that its onClick gets the handlers wired at the end, after
        // the SceneChanger.OnClick that SceneButton adds first.
        Button retry = SceneButton("Button_Retry", "This", result);
        Add<TextMeshProUGUI>(Make("Text_Result", result));
        Add<TextMeshProUGUI>(Make("Text_StageID", result));
        Hide(Add<CanvasGroup>(Make("UI_KeyInfo", ui.gameObject)));
        Add<TextMeshProUGUI>(Make("Text_LightPick", ui.gameObject));

        var materialChanger = Add<MaterialChanger>(Make("MaterialChanger"));
        GameObject audioObject = Make("AudioManager");
        // Clips are set on fields by their names; a name the AudioManager type lacks makes Field
        // throw.
        var audio = Add<AudioManager>(audioObject, "bgm", bgm, "bgm_clear", bgmClear, "click", click, "walk", walk, "start", start, "clear", clear);
        Add<AudioSource>(audioObject);
        Add<AudioSource>(audioObject);

        GameObject lightTexts = Make("TEST_LIC");
        Add<TEST_LIC>(lightTexts);
        for (int x = 0; x < StageSize.x; x++)
        {
            for (int z = 0; z < StageSize.y; z++)
            {
                // There is one Text per cell, named after its cell. View shows its text as the
                // light digit, or "?" while it is empty.
                Add<Text>(Make($"LightIntensityText{x}-{z}", lightTexts));
            }
        }
        SceneButton("Button_Settings", "Settings");
        SceneButton("Button_Title", null);

        // Handlers run in the order given, so the player moves before audio.OnMove plays. Event
        // reads the fields by reflection, so each string must match an InputManager field name
        // exactly.
        Wire(Event(input, "eventOnKeyDown_W"), player.OnWKeyDown, audio.OnMove);
        Wire(Event(input, "eventOnKeyDown_A"), player.OnAKeyDown, audio.OnMove);
        Wire(Event(input, "eventOnKeyDown_S"), player.OnSKeyDown, audio.OnMove);
        Wire(Event(input, "eventOnKeyDown_D"), player.OnDKeyDown, audio.OnMove);
        Wire(Event(input, "eventOnKeyDown_Left"), player.OnLeftArrowKeyDown);
        Wire(Event(input, "eventOnKeyDown_Right"), player.OnRightArrowKeyDown);
        Wire(Event(input, "eventOnKeyDown_Enter"), player.OnEnterKeyDown, ui.OnEnterKeyDown);
        Wire(Event(input, "eventOnKeyDown_Space"), cameraMove.OnSpaceKeyDown, ui.OnSpaceKeyDown);
        Wire(Event(input, "eventOnKeyDown_Z"), player.OnSave, torchManager.SaveTorchInfos);
        // Loading restores the player and the torches before the light and the materials are
        // refreshed.
        Wire(Event(input, "eventOnKeyDown_X"), player.OnLoad, torchManager.LoadTorchInfos, lightCalcurater.OnLoad, materialChanger.ChangeMaterial);
        // eventOnMoveComplete is reached directly; the other events are read by reflection.
        Wire(player.eventOnMoveComplete, enemyChecker.OnMoveComplete, materialChanger.ChangeMaterial, ui.OnMoveComplete, saveManager.OnMoveComplete);
        Wire(Event(player, "eventOnStageClear"), saveManager.OnStageClear, audio.OnStageClear, ui.OnStageClear, input.OnStageClear);
        Wire(Event(enemyChecker, "eventOnGameOver"), ui.OnGameOver, input.OnGameOver);
        // These run after the SceneChanger listener that SceneButton already put on this button.
        Wire(retry.onClick, player.OnRetry, torchManager.OnRetry, lightCalcurater.OnRetry, input.OnRetry, ui.OnRetry, audio.OnButtonClick);
    }

    // The prefab that every scene holds; a later scene's copy removes itself.
    static void TransitionPrefab()
    {
        // View reaches Group_Settings under this root through TransitionManager.Instance.
        GameObject root = Make("TransitionManager");
        Add<Canvas>(root);
        var transition = Add<TransitionManager>(root, "click", click, "start", start);
        Add<AudioSource>(Make("Audio", root));
        // The fader starts as fully transparent black.
        Add<Image>(Make("Fader", root)).color = new Color(0, 0, 0, 0);
        GameObject settings = Make("Group_Settings", root);
        // Settings start hidden; View prints them only while alpha is above 0, and their widgets
        // are unreachable for clicks while blocksRaycasts is off.
        Hide(Add<CanvasGroup>(settings));
        // The stub Slider calls these listeners only when its value really changes.
        Add<Slider>(Make("Slider_BGM", settings)).onValueChanged.AddListener(transition.OnValueChangedBGM);
        Add<Slider>(Make("Slider_SE", settings)).onValueChanged.AddListener(transition.OnValueChangedSE);
        Add<TextMeshProUGUI>(Make("Text_Clear", settings));
        Add<TextMeshProUGUI>(Make("Text_Move", settings));
        Add<Button>(Make("Button_Close", settings)).onClick.AddListener(transition.OnSettingsClose);
    }

    static Button SceneButton(string name, string target, GameObject parent = null)
    {
        GameObject button = Make(name, parent);
        var changer = Add<SceneChanger>(button);
        if (target != null)
        {
            Set(changer, "target", target);
        }
        var clickable = Add<Button>(button);
        // OnClick is the first listener, so it runs before any handler that Wire adds later.
        clickable.onClick.AddListener(changer.OnClick);
        return clickable;
    }

    static void Hide(CanvasGroup group)
    {
        group.alpha = 0;
        group.blocksRaycasts = false;
    }

    static Vector3 Cell(int x, int z) => new Vector3(x, 0, z);

    static GameObject Make(string name, GameObject parent = null, Vector3 position = default, float facing = 0)
    {
        var made = new GameObject(name);
        // A null parent leaves the object at the root.
        made.transform.parent = parent?.transform;
        made.transform.position = position;
        // Facing is a yaw about y: 90 turns the forward axis to +x, which View shows as '>'.
        made.transform.eulerAngles = new Vector3(0, facing, 0);
        return made;
    }

    // Adds a component and sets its serialized fields, given as name, value pairs.
    static T Add<T>(GameObject target, params object[] fields) where T : Component
    {
        T component = target.AddComponent<T>();
        // Fields come as name, value pairs, so their count must be even; an odd count reads past
        // the end of the array.
        for (int i = 0; i < fields.Length; i += 2)
        {
            Set(component, (string)fields[i], fields[i + 1]);
        }
        return component;
    }

    /// <summary>
    /// Set goes through Field, so private fields and fields inherited from base classes can be set;
    /// the value must fit the field's type.
    /// </summary>
    static void Set(object target, string field, object value) => Field(target.GetType(), field).SetValue(target, value);

    // Adds the handlers to the event in order, as the scene file lists them.
    static void Wire(UnityEvent unityEvent, params UnityAction[] handlers)
    {
        foreach (UnityAction handler in handlers)
        {
            unityEvent.AddListener(handler);
        }
    }

    static UnityEvent Event(object owner, string field) => (UnityEvent)Field(owner.GetType(), field).GetValue(owner);

    static FieldInfo Field(System.Type type, string name) =>
        type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) ?? Field(type.BaseType, name);
}
