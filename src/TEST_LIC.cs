/*
 * Shows the values of LightCalcurater.lightIntensities as UI texts, one per cell of the StageInfo
 * size. Start finds each Text child by the name pattern LightIntensityText{i}-{j}, and Update
 * rewrites every text each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class TEST_LIC : MonoBehaviour
{
    LightCalcurater LightCalc;

    StageInfo stage;

    Text[,] texts;

    void Start()
    {
        LightCalc = GameObject.Find("LightCalcurater").GetComponent<LightCalcurater>();
        stage = GameObject.Find("GameManagers").GetComponent<StageInfo>();

        texts = new Text[stage.size.x, stage.size.y];
        for (int i = 0; i < stage.size.x; i++)
        {
            for(int j = 0; j < stage.size.y; j++)
            {
                // For cell (2, 0) the child must be named LightIntensityText2-0.
                texts[i, j] = transform.Find(
                    string.Format("LightIntensityText{0}-{1}", i, j)).GetComponent<Text>();
            }
        }
    }

    void Update()
    {
        for (int i = 0; i < stage.size.x; i++)
        {
            for (int j = 0; j < stage.size.y; j++)
            {
                texts[i, j].text = LightCalc.lightIntensities[i, j].ToString();
            }
        }
    }
}
