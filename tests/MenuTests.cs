/*
 * Drives the menus and scene changes through the host and checks what the player sees and hears:
 * the scene loaded, button colours and texts, the PlayerPrefs file and the clips each AudioSource
 * played. Small helpers read the transition object, the names of played clips and a button's Image
 * colour. ChooseStageTwoAndStart serves both the unlocked and the locked case, so the same clicks
 * end on Stage02 or stay on StageChoice depending only on the saved LEVEL.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Jobs 12 to 16 from Title on, then the rules they rest on.
public class MenuTests : GameTest
{
    /// <summary>
    /// The TransitionManager instance outlives scene loads, so its children (Audio, Fader,
    /// Group_Settings) are found through it rather than by GameObject.Find.
    /// </summary>
    static Transform Transition => TransitionManager.Instance.transform;

    /// <summary>
    /// Clip names in the order the source recorded them in played, so a test can compare a whole
    /// sequence of sounds.
    /// </summary>
    static string[] Played(AudioSource source) => source.played.Select(c => c.name).ToArray();

    static string[] TransitionSounds() => Played(Transition.Find("Audio").GetComponent<AudioSource>());

    static Color ButtonColor(string name) => Get<Image>(name).color;

    /// <summary>
    /// After each scene load there must still be exactly the first instance, no second one created
    /// by the new scene, and its Canvas must point at that scene's own Main Camera.
    /// </summary>
    static void AssertOneTransitionManagerPointingAtTheCamera(TransitionManager first)
    {
        Assert.Same(first, TransitionManager.Instance);
        Assert.Single(Object.FindObjectsOfType<TransitionManager>());
        Assert.Same(Get<Camera>("Main Camera"), first.GetComponent<Canvas>().worldCamera);
    }

    // Chooses stage 2, checks the start button's text and colour, presses it and checks the scene.
    static void ChooseStageTwoAndStart(string startText, Color startColor, string sceneAfter)
    {
        // Stage buttons are named by their number, so "click 2" presses the stage 2 button.
        Do("click 2");
        Assert.Equal("ステージ02", GameObject.Find("StageIndicater").GetComponentInChildren<TextMeshProUGUI>().text);
        Assert.Equal(startText, GameObject.Find("Button_Start").GetComponentInChildren<TextMeshProUGUI>().text);
        Assert.Equal(startColor, ButtonColor("Button_Start"));
        Do("click Button_Start");
        Assert.Equal(sceneAfter, SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ScenesChangeWithSoundFadeAndOneTransitionManager()
    {
        Start("Title");
        TransitionManager first = TransitionManager.Instance;
        Do("click Button_Play");
        Assert.Equal("StageChoice", SceneManager.GetActiveScene().name);
        AssertOneTransitionManagerPointingAtTheCamera(first);
        Do("click 1", "click Button_Start");
        Assert.Equal("Stage01", SceneManager.GetActiveScene().name);
        AssertOneTransitionManagerPointingAtTheCamera(first);
        Assert.Equal(GameObject.Find("Player").transform, Get<Camera>("Main Camera").transform.parent);
        // After the fade the Fader is fully transparent, so the stage is visible.
        Assert.Equal(new Color(0, 0, 0, 0), Transition.Find("Fader").GetComponent<Image>().color);
        Do("click Button_Title");
        Assert.Equal("Title", SceneManager.GetActiveScene().name);
        AssertOneTransitionManagerPointingAtTheCamera(first);
        Assert.Equal(new[] { "click", "start", "click" }, TransitionSounds());
    }

    [Fact]
    public void NextAfterAClearLoadsTheNextStage()
    {
        // Goal one cell north of the start, so a single "w" clears Stage07 and shows Button_Next.
        Scenes.GoalCell = new Vector2Int(0, 1);
        Start("Stage07");
        Do("w", "click Button_Next");
        Assert.Equal("Stage08", SceneManager.GetActiveScene().name);
        Assert.Equal("start", TransitionSounds().Last());
    }

    [Fact]
    public void StageChoiceOpensUpToTheNextStageAndStartsIt()
    {
        // With LEVEL 1 saved, stage 2 is open (white) and stage 3 is still locked (gray): one
        // stage past the saved level opens.
        Saved("LEVEL 1");
        Start("StageChoice");
        Assert.Equal(Color.white, ButtonColor("2"));
        Assert.Equal(Color.gray, ButtonColor("3"));
        ChooseStageTwoAndStart("開始", Color.white, "Stage02");
    }

    [Fact]
    public void ANewPlayerHasOnlyStageOneAndALockedChoiceStartsNothing()
    {
        // No prefs file was written, so only stage 1 is open; choosing locked stage 2 shows the
        // locked text in gray and Start leaves the scene unchanged.
        Start("StageChoice");
        Assert.Equal(Color.white, ButtonColor("1"));
        Assert.Equal(Color.gray, ButtonColor("2"));
        ChooseStageTwoAndStart("未開放", Color.gray, "StageChoice");
    }

    [Fact]
    public void StageMapShowsAStageForEachLevel()
    {
        Saved("LEVEL 2");
        Start("StageChoice");
        // With LEVEL 2, st2 and st3 are active and st4 is not, the same one-past-the-level rule as
        // the buttons.
        var map = Get<StageManager>("StageManager");
        Assert.True(map.st2.activeSelf);
        Assert.True(map.st3.activeSelf);
        Assert.False(map.st4.activeSelf);
    }

    [Fact]
    public void SettingsShowSavedValuesSaveSlidersAndApplyVolumesOnClose()
    {
        // Only records are saved, so both sliders show their default 10.
        Saved("Record_Clear 2\nRecord_Move 30");
        Start("Stage01");
        Do("click Button_Settings");
        Transform settings = Transition.Find("Group_Settings");
        Assert.Equal(1, settings.GetComponent<CanvasGroup>().alpha);
        Assert.Equal(10, settings.Find("Slider_BGM").GetComponent<Slider>().value);
        Assert.Equal(10, settings.Find("Slider_SE").GetComponent<Slider>().value);
        Assert.Equal("2", settings.Find("Text_Clear").GetComponent<TextMeshProUGUI>().text);
        Assert.Equal("30", settings.Find("Text_Move").GetComponent<TextMeshProUGUI>().text);
        // The slider change reaches PlayerPrefs at once; the file is checked only after Close.
        Do("slider Slider_BGM 4");
        Assert.Equal(4, PlayerPrefs.GetFloat("Settings_BGM"));
        Do("click Button_Close");
        Assert.Contains("Settings_BGM\t4", File.ReadAllLines(prefs));
        Assert.Equal(0, settings.GetComponent<CanvasGroup>().alpha);
        // The asserted volumes match slider value / 20: SE at its default 10 gives 0.5 and BGM at
        // 4 gives 0.2.
        Assert.Equal(0.5f, Transition.Find("Audio").GetComponent<AudioSource>().volume);
        AudioSource[] sources = Get<AudioManager>("AudioManager").GetComponents<AudioSource>();
        Assert.Equal(0.2f, sources[0].volume);
        Assert.Equal(0.5f, sources[1].volume);
    }

    [Fact]
    public void StageMusicPlaysAtTheSavedVolumeAndWalkingSounds()
    {
        // Same rule on load: BGM 6 gives 0.3 and SE 12 gives 0.6 before any settings window is
        // opened.
        Saved("Settings_BGM 6\nSettings_SE 12");
        Start("Stage01");
        AudioSource[] sources = Get<AudioManager>("AudioManager").GetComponents<AudioSource>();
        Assert.Equal(new[] { "bgm" }, Played(sources[0]));
        Assert.True(sources[0].loop);
        Assert.Equal(0.3f, sources[0].volume);
        Assert.Equal(0.6f, sources[1].volume);
        Do("w");
        Assert.Equal(new[] { "walk" }, Played(sources[1]));
    }
}
