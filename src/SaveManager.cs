/*
 * Counts finished moves and, on stage clear, writes progress to PlayerPrefs: LEVEL keeps the
 * highest cleared StageInfo id, and the clear and move totals grow.
 */
using UnityEngine;

public class SaveManager : MonoBehaviour
{
    int moves;

    public void OnMoveComplete()
    {
        moves++;
    }
    public void OnStageClear()
    {
        // With no default given, GetInt returns 0 when LEVEL is unset, so clearing any stage with
        // id above 0 records it.
        int stageRecord = PlayerPrefs.GetInt("LEVEL");
        int id = gameObject.GetComponent<StageInfo>().id;
        if(id > stageRecord)
        {
            PlayerPrefs.SetInt("LEVEL", id);
        }

        int clear = PlayerPrefs.GetInt("Record_Clear", 0);
        int move = PlayerPrefs.GetInt("Record_Move", 0);

        PlayerPrefs.SetInt("Record_Clear", clear + 1);
        PlayerPrefs.SetInt("Record_Move", move + moves);
        PlayerPrefs.Save();
        Debug.Log(PlayerPrefs.GetInt("LEVEL"));
    }
}
