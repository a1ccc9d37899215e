/*
 * Moves a carried light with the player and switches each magic mirror's material between glass
 * and mirror according to LightManager's results. Start and the first Update take the mirror
 * objects from LightManager's wall lookup, so they rely on LightManager.Awake having run. Each
 * frame while isTaking is true, the player's tile becomes the position of the light at index
 * lightNum, and a change of tile triggers LightIntensityCalculator. Then each side-0 mirror asks
 * MagicMirrorCalculator with the side chosen by the player's z, showing glass when it passes and
 * the mirror material when it does not.
 */
using UnityEngine;

public class PlayerChecker : MonoBehaviour
{
    [Tooltip("プレイヤーオブジェクト")]
    public GameObject player;
    private Vector3 playerPos = new Vector3(0, 0, 0);
    [Tooltip("ライトマネージャーオブジェクト")]
    public LightManager lightManager;
    [HideInInspector]
    public bool isTaking;
    [HideInInspector]
    public int lightNum;
    [HideInInspector]
    public int playerPosX;
    [HideInInspector]
    public int playerPosY;
    [HideInInspector]
    public bool[,] isIntensityCompare;
    private GameObject[] magicMirror;
    [Tooltip("マジックミラーのガラスマテリアル")]
    public Material magicMirrorGlassMaterial;
    [Tooltip("マジックミラーの鏡マテリアル")]
    public Material magicMirrorMirrorMaterial;
    private Material[] material;
    /// <summary>
    /// Per mirror, in LightManager's mirror order, true while the mirror material is shown. It
    /// starts false, so a mirror that passes on the first frame keeps the material it started with.
    /// </summary>
    [HideInInspector]
    public bool[] isMirror;
    private bool isFirst = true;
    private Vector3[] magicMirrorPos;
    /// <summary>
    /// Starting at 99, which differs from any tile index below 99, makes the first frame with
    /// isTaking true trigger a calculation.
    /// </summary>
    private int oldLightPosX = 99;
    private int oldLightPosY = 99;
    private int nowLightPosX = 99;
    private int nowLightPosY = 99;
    private LightCalcurater lightCalc;
    // Start is called before the first frame update
    void Start()
    {
        // LightManager found the mirrors in its Awake, so the arrays are sized to them here.
        magicMirror = new GameObject[lightManager.magicMirrorNum];
        magicMirrorPos = new Vector3[lightManager.magicMirrorNum];
        material = new Material[lightManager.magicMirrorNum];
        isMirror = new bool[lightManager.magicMirrorNum];
        for (int i = 0; i < lightManager.magicMirrorNum; i++)
        {
            magicMirror[i] = lightManager.checkGameObjectWall[lightManager.magicMirror[i].posX, lightManager.magicMirror[i].posY, lightManager.magicMirror[i].posW];
            // Positions are stored once here and passed to MagicMirrorCalculator every frame, so a
            // mirror is always tested at the position it had at Start.
            magicMirrorPos[i] = magicMirror[i].transform.position;
        }
        lightCalc = GameObject.Find("LightCalcurater").GetComponent<LightCalcurater>();
    }

    // Update is called once per frame
    void Update()
    {
        // Takes each mirror wall from LightManager's lookup, and its material, on the first Update.
        if (isFirst)//鏡状態初期化
        {
            for (int i = 0; i < lightManager.magicMirrorNum; i++)
            {
                magicMirror[i] = lightManager.checkGameObjectWall[lightManager.magicMirror[i].posX, lightManager.magicMirror[i].posY, lightManager.magicMirror[i].posW];
                material[i] = magicMirror[i].GetComponent<MeshRenderer>().material;
            }
            isFirst = false;
        }
        playerPos = player.transform.position;
        if (isTaking)//光位置初期化
        {
            for (int i = 0; i < lightManager.stageSizeX; i++)
            {
                // Player x in (i - 0.5, i + 0.5] maps to tile i. A player outside the grid leaves
                // the last tile found in place.
                if(-0.5 + i < playerPos.x && playerPos.x <= 0.5 + i)
                {
                    lightManager.lightInformation[lightNum].posX = i;
                    nowLightPosX = i;
                }
            }
            for (int i = 0; i < lightManager.stageSizeY; i++)
            {
                if (-0.5 + i < playerPos.z && playerPos.z <= 0.5 + i)
                {
                    lightManager.lightInformation[lightNum].posY = i;
                    nowLightPosY = i;
                }
            }
            // Only a change of tile recalculates, so a light carried without moving costs no new
            // trace.
            if (nowLightPosX != oldLightPosX || nowLightPosY != oldLightPosY)//光位置格納計算
            {
                oldLightPosX = nowLightPosX;
                oldLightPosY = nowLightPosY;
                lightManager.LightIntensityCalculator();
            }
            
            
        }

        for (int i = 0; i < lightManager.magicMirrorNum; i++)//鏡状態切り替え
        {
            // Only side-0 mirrors are switched. Whether the player is north of the wall (larger z)
            // chooses which way is passed to MagicMirrorCalculator.
            if (lightManager.magicMirror[i].posW == 0)
            {
                // Either way the mirror shows glass when the player's side is no brighter than the
                // far side, because the minus test puts the y side first and the plus test puts
                // the y - 1 side second.
                if (playerPos.z > lightManager.checkGameObjectWall[lightManager.magicMirror[i].posX,lightManager.magicMirror[i].posY,lightManager.magicMirror[i].posW].transform.position.z)
                {
                    if (lightManager.MagicMirrorCalculator(magicMirrorPos[i], LightManager.LightWayList.minus))
                    {
                        // The material is assigned only when the state changes, not on every
                        // frame.
                        if (isMirror[i])
                        {
                            isMirror[i] = false;
                            material[i] = magicMirror[i].GetComponent<MeshRenderer>().material = magicMirrorGlassMaterial;
                        }
                    }
                    else
                    {
                        if (!isMirror[i])
                        {
                            isMirror[i] = true;
                            material[i] = magicMirror[i].GetComponent<MeshRenderer>().material = magicMirrorMirrorMaterial;
                        }
                    }

                }
                else
                {
                    if (lightManager.MagicMirrorCalculator(magicMirrorPos[i], LightManager.LightWayList.plus))
                    {
                        if (isMirror[i])
                        {
                            isMirror[i] = false;
                            material[i] = magicMirror[i].GetComponent<MeshRenderer>().material = magicMirrorGlassMaterial;
                        }
                    }
                    else
                    {
                        if (!isMirror[i])
                        {
                            isMirror[i] = true;
                            material[i] = magicMirror[i].GetComponent<MeshRenderer>().material = magicMirrorMirrorMaterial;
                        }
                    }
                }
            }
        }


    }
}
