/*
 * Drives two AudioSources on one object. The first plays looping background music and the second
 * plays one-shot effects. Volumes come from stored settings and are refreshed by OnChangeVolume.
 * OnStageClear swaps the music and plays the clear effect.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    private AudioSource[] audioSource;

    [Header("BGM")]
    [SerializeField] private AudioClip bgm;
    [SerializeField] private AudioClip bgm_clear;

    [Header("SE")]
    [SerializeField] private AudioClip click;
    [SerializeField] private AudioClip walk;
    [SerializeField] private AudioClip start;
    [SerializeField] private AudioClip clear;

    private void Awake() {
        audioSource = GetComponents<AudioSource>();
        // Stored settings are divided by 20, so the default 10 gives volume 0.5 and 20 gives full
        // volume.
        audioSource[0].volume = PlayerPrefs.GetFloat("Settings_BGM", 10) / 20;
        audioSource[1].volume = PlayerPrefs.GetFloat("Settings_SE", 10) / 20;
        PlayBGM();
    }

    private void PlayBGM() {
        audioSource[0].clip = bgm;
        audioSource[0].loop = true;
        audioSource[0].Play();
    }

    public void OnChangeVolume() {
        // Unset keys default to 10, as in Awake.
        audioSource[0].volume = PlayerPrefs.GetFloat("Settings_BGM", 10) / 20;
        audioSource[1].volume = PlayerPrefs.GetFloat("Settings_SE", 10) / 20;
    }

    public void OnButtonClick() {
        audioSource[1].PlayOneShot(click);
    }

    public void OnMove() {
        audioSource[1].PlayOneShot(walk);
    }

    public void OnStageClear() {
        // Loop is still true from PlayBGM, so the clear track also repeats.
        audioSource[0].clip = bgm_clear;
        audioSource[0].Play();
        audioSource[1].PlayOneShot(clear);
    }
}
