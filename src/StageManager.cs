/*
 * Reads the highest cleared LEVEL at Start and, every frame, activates up to three stage objects:
 * st2 from LEVEL 1, st3 from 2 and st4 from 3.
 */
using UnityEngine;

public class StageManager : MonoBehaviour
{
    public int stageNumber;
    public GameObject st2;
    public GameObject st3;
    public GameObject st4;
    
    void Start()
    {
        stageNumber = PlayerPrefs.GetInt("LEVEL", 0);
    }

    void Update()
    {
        if (stageNumber >= 1)
        {
            st2.SetActive(true);
        }
        if (stageNumber >= 2)
        {
            st3.SetActive(true);
        }
        if (stageNumber >= 3)
        {
            st4.SetActive(true);
        }
    }
}
