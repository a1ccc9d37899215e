/*
 * Turns a button click into a TransitionManager action chosen by the serialized target string:
 * Next loads the scene after the current StageInfo id, This runs the retry fade, Settings opens
 * the settings panel, and any other value is loaded as a scene name.
 */
using UnityEngine;

public class SceneChanger : MonoBehaviour
{
    [SerializeField] string target = "Title";

    public void OnClick()
    {
        Debug.Log("click");
        switch (target)
        {
            case "Next":
                TransitionManager.Instance.StartTransition(GameObject.Find("GameManagers").GetComponent<StageInfo>().GetNextStage());
                break;

            case "This":
                TransitionManager.Instance.StartTransitionRetry();
                break;

            case "Settings":
                TransitionManager.Instance.OnSettingsOpen();
                break;

            default:
                TransitionManager.Instance.StartTransition(target);
                break;
        }
    }
}
