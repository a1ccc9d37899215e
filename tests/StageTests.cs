/*
 * Plays Stage01 through the host with key commands and checks the player's cell and facing, the
 * camera, walls, torches, the light grid, enemy sight lines, the result screen, sounds and saved
 * progress. Most tests use the example layout that GameTest restores after each test. The rule
 * tests replace walls, torches, enemies, goal or start cell before Start, because the stage is
 * built from those lists when it loads. The prompt constants are full Text_LightPick texts, and
 * StartLight is the example's light grid as LightRows prints it, north row first.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs 1 to 11 on the example's stage (README), then the rules they rest on.
public class StageTests : GameTest
{
    const string StartLight = "0000000\n0000000\n0000030\n0001020\n0432010";
    const string Empty = "ENTER：\nSPACE：視点切替";
    const string Pick = "ENTER：ライトを持つ\nSPACE：視点切替";
    const string Release = "ENTER：ライトを離す\nSPACE：視点切替";
    const string Swap = "ENTER：ライトを持ち替える\nSPACE：視点切替";

    static Transform Camera => GameObject.Find("Main Camera").transform;

    /// <summary>
    /// A hidden wall has its Renderer disabled rather than being removed, so Find still reaches it.
    /// </summary>
    static bool Shown(string wall) => Get<Renderer>(wall).enabled;

    static string Look(string wall) => Get<Renderer>(wall).material.name;

    static float Alpha(string group) => Get<CanvasGroup>(group).alpha;

    [Fact]
    public void WalkOneCellUnlessAWallIsInTheWay()
    {
        Start("Stage01");
        // "d" moves one cell east to (1,0); "s" then stays there because a wall lies south of that
        // cell.
        Do("d");
        Assert.Equal(new Vector2Int(1, 0), PlayerCell);
        Assert.Equal(new Vector2Int(1, 0), Player.posV2I);
        Do("s");
        Assert.Equal(new Vector2Int(1, 0), PlayerCell);
    }

    [Fact]
    public void TurnQuarterAndWalkInTheNewFacing()
    {
        Start("Stage01");
        // Turning changes which cell a key leads to: facing east, "a" steps north to (0,1).
        Do("right");
        AssertVector(Vector3.right, Player.transform.forward);
        Do("a");
        Assert.Equal(new Vector2Int(0, 1), PlayerCell);
        Do("left");
        AssertVector(Vector3.forward, Player.transform.forward);
    }

    [Fact]
    public void OverheadViewShowsKeyHelpAndLocksWalking()
    {
        Start("Stage01");
        // In the overhead view "w" is ignored and the player stays at (0,0); after switching back,
        // the same key walks to (0,1).
        Do("space", "w");
        AssertVector(new Vector3(3.5f, 10, 1.5f), Camera.position);
        AssertVector(-Vector3.up, Camera.forward);
        Assert.Equal(1, Alpha("UI_KeyInfo"));
        Assert.Equal(new Vector2Int(0, 0), PlayerCell);
        Do("space", "w");
        AssertVector(new Vector3(0, 0.5f, 0), Camera.position);
        Assert.Equal(0, Alpha("UI_KeyInfo"));
        Assert.Equal(new Vector2Int(0, 1), PlayerCell);
    }

    [Fact]
    public void WallsBetweenCameraAndPlayerAreHidden()
    {
        Start("Stage01");
        Assert.False(Shown("Wall_01_00"));
        Do("d");
        Assert.False(Shown("Wall_03_00"));
        Assert.True(Shown("Wall_01_00"));
    }

    [Fact]
    public void TorchPickUpDropAndSwapWithPrompts()
    {
        Start("Stage01");
        Do("d");
        Assert.Equal(Pick, Text("Text_LightPick"));
        Do("enter");
        Assert.Equal("Torch1", Player.takingTorch.name);
        Assert.Equal(Release, Text("Text_LightPick"));
        Do("enter");
        Assert.Null((Object)Player.takingTorch);
        Assert.Equal(Pick, Text("Text_LightPick"));
        // Trace: drop and pick Torch1 up again at (1,0), then three "w" to (1,3), four "d" to
        // (5,3) and "s" to (5,2), where Torch2 lies. The swap leaves Torch1 under TorchParent at
        // (5,0,2), the cell where the swap happened.
        Do("enter", "w", "w", "w", "d", "d", "d", "d", "s");
        Assert.Equal(Swap, Text("Text_LightPick"));
        Do("enter");
        Assert.Equal("Torch2", Player.takingTorch.name);
        Assert.Equal(GameObject.Find("TorchParent").transform, GameObject.Find("Torch1").transform.parent);
        AssertVector(new Vector3(5, 0, 2), GameObject.Find("Torch1").transform.position);
    }

    [Fact]
    public void LightFloorGlowAndReadoutFollowTheTorches()
    {
        Start("Stage01");
        Assert.Equal(StartLight, LightRows());
        AssertGlowAndReadout();
        // Picking up Torch1 at (1,0) and stepping to (1,1) moves its beam: "0432010" on the south
        // row becomes "0432120" one row north, and only the 1 from another source stays on the
        // south row.
        Do("d", "enter", "w");
        Assert.Equal("0000000\n0000000\n0000030\n0432120\n0000010", LightRows());
        AssertGlowAndReadout();
    }

    static void AssertGlowAndReadout()
    {
        // Emission per light level 0 to 5; each cell's text and floor glow must follow the current
        // light value.
        float[] glow = { 0, 0.1f, 0.3f, 0.4f, 0.6f, 1 };
        for (int x = 0; x < Scenes.StageSize.x; x++)
        {
            for (int y = 0; y < Scenes.StageSize.y; y++)
            {
                Assert.Equal(Light[x, y].ToString(), Get<Text>($"LightIntensityText{x}-{y}").text);
                Color color = Get<MeshRenderer>($"Ground{x}-{y}").material.GetColor("_EmissionColor");
                Assert.Equal(new Color(glow[Light[x, y]], glow[Light[x, y]], glow[Light[x, y]]), color);
            }
        }
    }

    [Fact]
    public void EnemySightIsDrawnAndSeeingThePlayerIsGameOver()
    {
        // Enemy3 stands outside the walls and looks into open space.
        Scenes.Enemies.Add((3, 5, 0f));
        // Each sight string lists the LineRenderer points on the floor plan, starting at the
        // enemy's own cell; Enemy3 sees nothing in its way, so its line is that single point.
        Start("Stage01");
        Assert.Equal("0.00,4.00 1.45,4.00 5.45,4.00 -0.45,4.00", Sight("Enemy1"));
        Assert.Equal("6.00,1.00 4.55,1.00", Sight("Enemy2"));
        Assert.Equal("3.00,5.00", Sight("Enemy3"));
        // Path (0,3), then (2,3), then (2,4): Enemy1's line now ends at 1.75 next to the player,
        // which ends the game, and the later "s" leaves the player at (2,4).
        Do("w", "w", "w", "d", "d", "w");
        Assert.Equal("0.00,4.00 1.45,4.00 1.75,4.00", Sight("Enemy1"));
        Assert.Equal("Game Over...", Text("Text_Result"));
        Assert.Equal(1, Alpha("UI_Result"));
        Assert.True(GameObject.Find("Button_Retry").activeSelf);
        Assert.Null(GameObject.Find("Button_Next"));
        Do("s");
        Assert.Equal(new Vector2Int(2, 4), PlayerCell);
    }

    [Fact]
    public void MagicMirrorLooksAsSeenFromThePlayersSide()
    {
        Start("Stage01");
        Do("w");
        // The same wall shows Glass from one side and Mirror after the walk to the far side, so
        // its look depends on where the player stands.
        Assert.Equal("Glass", Look("Wall_10_03"));
        Do("w", "d", "d", "d", "d", "d");
        Assert.Equal("Mirror", Look("Wall_10_03"));
    }

    [Fact]
    public void LoadPutsPlayerAndTorchesBackAndEnterActsWhereThePlayerStands()
    {
        Start("Stage01");
        // After "x" the player is back at (1,0) with no torch held and Torch1 under TorchParent
        // with the start light, although "enter" had picked it up. A following enter picks Torch1
        // up again, because enter acts on the cell the player is in.
        Do("d", "enter", "z", "w", "x");
        Assert.Equal(new Vector2Int(1, 0), PlayerCell);
        Assert.Equal(new Vector2Int(1, 0), Player.posV2I);
        Assert.Null((Object)Player.takingTorch);
        Assert.Equal(GameObject.Find("TorchParent").transform, GameObject.Find("Torch1").transform.parent);
        Assert.Equal(StartLight, LightRows());
        Do("enter");
        Assert.Equal("Torch1", Player.takingTorch.name);
        Assert.Equal(Release, Text("Text_LightPick"));
    }

    [Fact]
    public void RetryFadesResetsPlayerTorchesAndLightThenGivesKeysBack()
    {
        Start("Stage01");
        // Carrying Torch1 north up column 1 walks into an enemy's sight and gives Game Over.
        Do("d", "enter", "w", "w", "w", "w");
        Assert.Equal("Game Over...", Text("Text_Result"));
        Do("click Button_Retry");
        Assert.Equal(Color.black, TransitionManager.Instance.transform.Find("Fader").GetComponent<Image>().color);
        Assert.Equal(new Vector2Int(0, 0), PlayerCell);
        Assert.Equal(new Vector2Int(0, 0), Player.posV2I);
        AssertVector(Vector3.forward, Player.transform.forward);
        Assert.Null((Object)Player.takingTorch);
        AssertVector(new Vector3(1, 0, 0), GameObject.Find("Torch1").transform.position);
        AssertVector(Vector3.right, GameObject.Find("Torch1").transform.forward);
        Assert.Equal(StartLight, LightRows());
        Assert.Equal(0, Alpha("UI_Result"));
        Assert.Equal(Empty, Text("Text_LightPick"));
        Assert.Equal("click", Get<AudioManager>("AudioManager").GetComponents<AudioSource>()[1].played.Last().name);
        // Keys are locked straight after the retry, so this "w" does nothing; after "wait 1" the
        // same key walks.
        Do("w");
        Assert.Equal(new Vector2Int(0, 0), PlayerCell);
        Do("wait 1", "w");
        Assert.Equal(new Vector2Int(0, 1), PlayerCell);
    }

    [Fact]
    public void GoalClearsTheStageSavesProgressAndStopsKeys()
    {
        Start("Stage01");
        Do("w", "w", "w", "d", "d", "d", "d", "d", "d");
        Assert.Equal("Stage Clear!!", Text("Text_Result"));
        Assert.Equal("Stage01", Text("Text_StageID"));
        Assert.True(GameObject.Find("Button_Next").activeSelf);
        Assert.Null(GameObject.Find("Button_Retry"));
        // The file is sorted first because only its keys and tab-separated values are fixed, not
        // their order.
        Assert.Equal(new[] { "LEVEL\t1", "Record_Clear\t1", "Record_Move\t8" }, File.ReadAllLines(prefs).OrderBy(l => l));
        AudioSource[] sources = Get<AudioManager>("AudioManager").GetComponents<AudioSource>();
        Assert.Equal("bgm_clear", sources[0].clip.name);
        Assert.Equal("clear", sources[1].played.Last().name);
        Do("a");
        Assert.Equal(new Vector2Int(6, 3), PlayerCell);
    }

    [Fact]
    public void ClearKeepsAHigherLevelAndTheLastStageIsGameClear()
    {
        // A saved LEVEL 3 is not lowered by clearing stage 2; clearing Stage29, the last stage,
        // shows Game Clear and raises LEVEL to 29.
        Saved("LEVEL 3");
        Scenes.GoalCell = new Vector2Int(0, 1);
        Start("Stage02");
        Do("w");
        Assert.Equal("Stage Clear!!", Text("Text_Result"));
        Assert.Equal(3, PlayerPrefs.GetInt("LEVEL"));
        Start("Stage29");
        Do("w");
        Assert.Equal("Game Clear!!", Text("Text_Result"));
        Assert.Equal(29, PlayerPrefs.GetInt("LEVEL"));
    }

    [Fact]
    public void BeamsLoseOneATileStopAtTheEdgeAndAtGlassMirrorAndMagicMirrorAndTheBrightestWins()
    {
        // Worked rows, south first: torch (0,0) at 4 gives 4,3,2, and torch (3,0) at 2 gives 2,1,
        // so x=2 keeps the brighter 2. Each 5-torch at x=0 lights 5,4 and stops at the wall at
        // x=1.5, and torch (4,4) gives 5,4,3 and stops at the east edge.
        Layout(new[] { (1.5f, 1f, WallType.Glass, Corner.None), (1.5f, 2f, WallType.Mirror, Corner.None), (1.5f, 3f, WallType.MagicMirror, Corner.None) },
               new[] { (0, 0, 90f, 4), (3, 0, 270f, 2), (0, 1, 90f, 5), (0, 2, 90f, 5), (0, 3, 90f, 5), (4, 4, 90f, 5) });
        Start("Stage01");
        Assert.Equal("0000543\n5400000\n5400000\n5400000\n4322000", LightRows());
    }

    [Fact]
    public void CornersTurnBeamsAsTurnLightDirectionSays()
    {
        // Corner kinds Ｚ and Ｎ turn a beam in different directions, as the lit columns in rows 1
        // to 3 show.
        Layout(new[] { (2f, 0f, WallType.Mirror, Corner.Ｚ), (4f, 0f, WallType.Mirror, Corner.Ｎ), (1f, 3f, WallType.Mirror, Corner.Ｚ), (5f, 3f, WallType.Mirror, Corner.Ｎ) },
               new[] { (0, 0, 90f, 5), (6, 0, 270f, 5), (1, 4, 180f, 5), (5, 4, 180f, 5) });
        Start("Stage01");
        Assert.Equal("0500050\n3400043\n0010100\n0020200\n5430345", LightRows());
    }

    [Fact]
    public void MagicMirrorPassesSightUnlessTheNearSideIsBrighter()
    {
        // Torch (5,2) facing 180° lights (5,2)=2 and (5,1)=1, so Enemy2's own side at z=1 is
        // brighter and its sight stops at the magic mirror. At z=0 neither side is lit, and at z=3
        // the far side (4,3)=1 is brighter, so Enemy1's and Enemy3's sight passes. The player
        // starts at (0,2), in none of these rows.
        Layout(new[] { 0f, 1f, 3f }.Select(z => (4.5f, z, WallType.MagicMirror, Corner.None)).ToArray(),
               new[] { (5, 2, 180f, 2), (4, 4, 180f, 2) }, (6, 0, 270f), (6, 1, 270f), (6, 3, 270f));
        Scenes.PlayerStart = new Vector2Int(0, 2);
        Start("Stage01");
        Assert.Equal("6.00,0.00 4.55,0.00 -0.45,0.00", Sight("Enemy1"));
        Assert.Equal("6.00,1.00 4.55,1.00", Sight("Enemy2"));
        Assert.Equal("6.00,3.00 4.55,3.00 -0.45,3.00", Sight("Enemy3"));
    }

    [Fact]
    public void GlassIsPassedAndMetAgainAndMirrorsReflectByTheirNormal()
    {
        Scenes.Enemies.Add((6, 0, 270f));
        Start("Stage01");
        // The added enemy's sight meets a mirror and turns south, ending at -0.45 past the edge.
        Assert.Equal("6.00,0.00 3.07,0.00 3.07,-0.45", Sight("Enemy3"));
        Do("w");
        Assert.Equal("0.00,4.00 1.45,4.00 5.45,4.00 -0.45,4.00", Sight("Enemy1"));
        Assert.Equal(0, GameObject.Find("Wall_04_09").layer);
    }

    [Fact]
    public void EveryKeyIsIgnoredAfterGameOverAndAfterClear()
    {
        // First run: goal at (1,0), so "d" clears. Second run: an enemy at (1,4) facing 180° looks
        // down column 1, so the same "d" is Game Over; both runs leave the player at (1,0).
        Scenes.GoalCell = new Vector2Int(1, 0);
        Start("Stage01");
        Do("d");
        Assert.Equal("Stage Clear!!", Text("Text_Result"));
        AssertKeysIgnored();

        Scenes.GoalCell = new Vector2Int(6, 3);
        Scenes.Enemies.Add((1, 4, 180f));
        Start("Stage01");
        Do("d");
        Assert.Equal("Game Over...", Text("Text_Result"));
        AssertKeysIgnored();
    }

    static void AssertKeysIgnored()
    {
        // One key of each kind: walk, turn, view switch, torch action and "x"; none may change the
        // cell, facing, key help or held torch.
        Do("d", "right", "space", "enter", "x");
        Assert.Equal(new Vector2Int(1, 0), PlayerCell);
        AssertVector(Vector3.forward, Player.transform.forward);
        Assert.Equal(0, Alpha("UI_KeyInfo"));
        Assert.Null((Object)Player.takingTorch);
    }
}
