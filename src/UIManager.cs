/*
 * Updates the stage's on-screen hint text and panels when other scripts call its public handlers.
 * Start finds scene objects by name and caches their components, so the handlers rely on Start
 * having run first. Enter presses and finished moves refresh the light hint after a short delay,
 * reading the player's torch state and the torch manager's cell check. Space toggles the key-info
 * panel. Stage clear and game over fade in the result panel with the matching button, and retry
 * hides that panel again after a wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

using TMPro;
using DG.Tweening;

public class UIManager : MonoBehaviour
{
    // 他のクラス
    private TorchManager TorchMng;
    private PlayerController playerMng;

    // UIの枠組
    private CanvasGroup groupResult;
    private CanvasGroup groupKeyInfo;

    // UI_ResultのUI
    private GameObject buttonNext;
    private GameObject buttonRetry;

    // UIについていたTMPコンポーネント
    private TextMeshProUGUI tmproLightPick;
    private TextMeshProUGUI tmproResult;
    private TextMeshProUGUI tmproStageID;

    // 変数
    (bool takingTorch, bool isReady) condition;
    /// <summary>
    /// Starts false, so the first Space press fades the key-info panel in.
    /// </summary>
    private bool isOverLook;

    // Start is called before the first frame update
    void Start()
    {
        TorchMng = GameObject.Find("TorchParent").GetComponent<TorchManager>();
        playerMng = GameObject.Find("Player").GetComponent<PlayerController>();

        GameObject UIResult = GameObject.Find("UI_Result");
        groupResult = UIResult.GetComponent<CanvasGroup>();
        groupKeyInfo = GameObject.Find("UI_KeyInfo").GetComponent<CanvasGroup>();

        buttonNext = UIResult.transform.Find("Button_Next").gameObject;
        buttonRetry = UIResult.transform.Find("Button_Retry").gameObject;
        // Both buttons stay hidden until UpdateUI_Result shows exactly one of them.
        buttonNext.SetActive(false);
        buttonRetry.SetActive(false);

        tmproLightPick = GameObject.Find("Text_LightPick").GetComponent<TextMeshProUGUI>();
        tmproResult = UIResult.transform.Find("Text_Result").gameObject.GetComponent<TextMeshProUGUI>();
        tmproStageID = UIResult.transform.Find("Text_StageID").gameObject.GetComponent<TextMeshProUGUI>();
    }

    void UpdateUI_LightPick()
    {
        StartCoroutine(LightPickCoroutine());
    }
    IEnumerator LightPickCoroutine()
    {
        yield return new WaitForSeconds(0.05f);     // もしEnterを押しながら歩いていたら、数フレーム分待つ
        // isReady is whatever CheckTorchInCell returns for the player's current cell and current
        // holding state.
        condition = (playerMng.takingTorch, TorchMng.CheckTorchInCell(playerMng.posV2I, playerMng.takingTorch));

        // All four bool pairs are covered, so the switch never throws; for example, holding a
        // torch with isReady false gives the release hint, and the Space line is always appended.
        tmproLightPick.text = (condition.takingTorch, condition.isReady) switch
        {
            (false, false) => "ENTER：",
            (false, true) => "ENTER：ライトを持つ",
            (true, false) => "ENTER：ライトを離す",
            (true, true) => "ENTER：ライトを持ち替える",
        } + "\nSPACE：視点切替";
    }

    void UpdateUI_Result(bool isClear)
    {
        // The fade is not awaited, so raycasts are enabled at once and the buttons can be clicked
        // while the panel is still fading in.
        groupResult.DOFade(1, 0.5f);
        groupResult.blocksRaycasts = true;      // レイキャストを受けられるように
        tmproStageID.text = GameObject.Find("GameManagers").GetComponent<StageInfo>().GetThisStage();

        if (isClear)
        {
            // Only the scene named Stage29 shows the game-clear text; every other cleared stage
            // shows stage clear.
            if (SceneManager.GetActiveScene().name == "Stage29")
            {
                tmproResult.text = "Game Clear!!";
            }
            else
            {
                tmproResult.text = "Stage Clear!!";
            }
            buttonNext.SetActive(true);
            buttonRetry.SetActive(false);
        }
        else
        {
            tmproResult.text = "Game Over...";
            buttonRetry.SetActive(true);
            buttonNext.SetActive(false);
        }
    }

    void UpdateUI_KeyInfo()
    {
        // Each call flips the flag, so repeated Space presses alternate between fading in and
        // fading out.
        isOverLook = !isOverLook;
        if (isOverLook == true)
        {
            groupKeyInfo.DOFade(1, 0.3f);
        }
        else
        {
            groupKeyInfo.DOFade(0, 0.3f);
        }
    }

    // 外部のクラスから呼び出される関数
    // PlayerMng：呼び出し
    public void OnEnterKeyDown()
    {
        UpdateUI_LightPick();
    }

    public void OnSpaceKeyDown()
    {
        UpdateUI_KeyInfo();
    }

    // PlayerMng：移動中
    public void OnMoveComplete()
    {
        UpdateUI_LightPick();
    }

    public void OnStageClear()
    {
        UpdateUI_Result(true);
    }
    public void OnGameOver()
    {
        UpdateUI_Result(false);
    }

    // 画面外のUI
    public void OnRetry()
    {
        // Raycasts are turned off before the wait so the result buttons take no more clicks.
        groupResult.blocksRaycasts = false;
        StartCoroutine(OnRetryCoroutine());
    }
    IEnumerator OnRetryCoroutine()
    {
        yield return new WaitForSeconds(0.6f);      // 画面が移動し終わるまで待つ
        // A zero duration hides the panel instantly; the hint is then refreshed for the player's
        // position after the retry.
        groupResult.DOFade(0, 0.0f);
        UpdateUI_LightPick();
    }
}
