/*
 * Acts as the single persistent UI controller for scene fades, sounds and the settings panel,
 * reached through Instance. StartTransition fades a full-screen fader to black, loads the scene
 * asynchronously and polls until it is done, then fades back and attaches the canvas to the new
 * Main Camera. The settings panel reads and writes BGM and SE volumes and shows the clear and move
 * totals through PlayerPrefs.
 */
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class TransitionManager : SingletonMonoBehaviour<TransitionManager>
{
    // Canvas
    Canvas canvas;

    // black for fade
    Image fader;

    CanvasGroup groupSettings;

    [SerializeField] AudioClip click;
    [SerializeField] AudioClip start;
    AudioSource source;

    Slider sliderBGM;
    Slider sliderSE;

    TextMeshProUGUI tmproClear;
    TextMeshProUGUI tmproMove;




    void Start()
    {
        // The object survives scene loads through the base Awake, so Start runs once and these
        // lookups are done only in the first scene.
        source = transform.Find("Audio").GetComponent<AudioSource>();
        canvas = this.gameObject.GetComponent<Canvas>();
        canvas.worldCamera = GameObject.Find("Main Camera").GetComponent<Camera>();

        fader = transform.Find("Fader").GetComponent<Image>();

        GameObject settings = transform.Find("Group_Settings").gameObject;
        groupSettings = settings.GetComponent<CanvasGroup>();
        sliderBGM = settings.transform.Find("Slider_BGM").GetComponent<Slider>();
        sliderSE = settings.transform.Find("Slider_SE").GetComponent<Slider>();
        tmproClear = settings.transform.Find("Text_Clear").GetComponent<TextMeshProUGUI>();
        tmproMove = settings.transform.Find("Text_Move").GetComponent<TextMeshProUGUI>();
    }

    public void StartTransition(string sceneName)
    {
        // The returned task is not awaited, so the caller returns at once and the transition runs
        // over the following frames.
        TransionAsync(sceneName);
    }

    async Task TransionAsync(string sceneName)
    {
        // Stage scenes such as Stage03 play the start clip; StageChoice, which also begins with
        // Stage, and all other scenes play the click.
        if (sceneName.StartsWith("Stage") && (!sceneName.Equals("StageChoice")))
        {
            source.PlayOneShot(start);
        }
        else
        {
            source.PlayOneShot(click);
        }

        fader.DOColor(Color.black, 0.3f);
        // Waiting out the 0.3 s fade makes the screen black before the load begins.
        await Task.Delay(300);

        var handler = SceneManager.LoadSceneAsync(sceneName);
        // Polled every 50 ms; the awaits resume on Unity's main thread through its synchronization
        // context.
        while (!handler.isDone)
        {
            await Task.Delay(50);
        }

        fader.DOColor(new Color(0f, 0f, 0f, 0f), 0.3f);
        await Task.Delay(50);
        // The old camera went away with the old scene, so the canvas is pointed at the new scene's
        // Main Camera.
        this.canvas.worldCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
        this.canvas.planeDistance = 1;
    }

    public void StartTransitionRetry()
    {
        // A purely visual fade with no scene load: 0.3 s to black, a 1.4 s hold, then 0.3 s back
        // to clear.
        Sequence seq = DOTween.Sequence();
        seq.Append(fader.DOColor(Color.black, 0.3f))
            .AppendInterval(1.4f)
            .Append(fader.DOColor(new Color(0f, 0f, 0f, 0f), 0.3f))
        .Play();
    }

    public void OnSettingsOpen()
    {
        groupSettings.DOFade(1f, 0.3f);
        groupSettings.blocksRaycasts = true;

        // Both sliders default to 10 when no value is saved.
        sliderBGM.value = PlayerPrefs.GetFloat("Settings_BGM", 10);
        sliderSE.value = PlayerPrefs.GetFloat("Settings_SE", 10);

        tmproClear.text = PlayerPrefs.GetInt("Record_Clear", 0).ToString();
        tmproMove.text = PlayerPrefs.GetInt("Record_Move", 0).ToString();
    }
    public void OnSettingsClose()
    {
        // SE is stored on a 0 to 20 style scale here, so the default 10 gives volume 0.5.
        source.volume = PlayerPrefs.GetFloat("Settings_SE", 10) / 20;
        source.PlayOneShot(click);
        groupSettings.DOFade(0f, 0.3f);
        groupSettings.blocksRaycasts = false;
        // Saving on close writes the values stored by the OnValueChanged handlers.
        PlayerPrefs.Save();
        var audioMng = GameObject.Find("AudioManager");
        if(audioMng != null)
        {
            // AudioManager is optional; when the scene has none, only this SE source is updated.
            audioMng.GetComponent<AudioManager>().OnChangeVolume();
        }
    }

    public void OnValueChangedBGM(float volume)
    {
        Debug.Log($"BGM {volume}");
        PlayerPrefs.SetFloat("Settings_BGM", volume);
    }

    public void OnValueChangedSE(float volume)
    {
        Debug.Log($"SE {volume}");
        PlayerPrefs.SetFloat("Settings_SE", volume);
    }
}
