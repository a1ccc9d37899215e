/*
 * Drives the stage select screen from the LEVEL value in PlayerPrefs, unlocking stages up to one
 * past the highest cleared. Start caches the UI images and texts by object name and greys out
 * locked stage buttons. OnStageSelected updates the label and start button and records the choice,
 * and OnStartButtonDown loads the chosen stage scene.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class StageChoiceManager : MonoBehaviour
{
    int stageRecord;
    int selectedStage;
    Image[] stageButtons;
    Image startButtonImage;
    TextMeshProUGUI startButtonTMPro;

    TextMeshProUGUI stageIndicaterTMPro;

    void Start()
    {
        // 初回起動時LEVEL=0
        stageRecord = PlayerPrefs.GetInt("LEVEL", 0);
        stageButtons = GameObject.Find("Button_Stage").GetComponentsInChildren<Image>();
        startButtonImage = GameObject.Find("Button_Start").GetComponent<Image>();
        startButtonImage.color = Color.gray;
        startButtonTMPro = GameObject.Find("Button_Start").GetComponentInChildren<TextMeshProUGUI>();

        stageIndicaterTMPro = GameObject.Find("StageIndicater").GetComponentInChildren<TextMeshProUGUI>();

        ChangeButtonColor();
    }
    
    void Update()
    {
        
    }

    private void ChangeButtonColor()
    {
        foreach(Image button in stageButtons)
        {
            
            // Each Image's GameObject name must parse as an integer; with stageRecord 2, buttons
            // named 1 to 3 turn white and 4 onward grey.
            button.color = int.Parse(button.gameObject.name) <= stageRecord + 1 ? Color.white : Color.gray;
        }
    }
    public void OnStageSelected(int stage)
    {
        stageIndicaterTMPro.text = "ステージ" + stage.ToString("00");
        if (stage <= stageRecord + 1)
        {
            startButtonImage.color = Color.white;
            startButtonTMPro.text = "開始";
            selectedStage = stage;
        }else
        {
            startButtonImage.color = Color.gray;
            startButtonTMPro.text = "未開放";
            // Zero means no playable selection, which OnStartButtonDown ignores.
            selectedStage = 0;
        }
    }
    public void OnStartButtonDown()
    {
        if(selectedStage > 0)
        {
            // For example, stage 7 gives the scene name Stage07.
            string toScene = "Stage" + selectedStage.ToString("00");
            TransitionManager.Instance.StartTransition(toScene);
        }
    }

}
