/*
 * Builds a tile model of the stage from scene objects found by name, traces every light's beam
 * across it, and keeps the brightest value per tile in lightIntensity. Awake reads the Ground,
 * Wall and LightIntensityText objects into the ground and wall code grids and records magic mirror
 * walls, so it has to run before LightIntensityCalculator. The calculator first traces each light
 * alone into provisionalLightIntensity, cutting its path into segments at magic mirrors. It then
 * merges all lights segment by segment into lightIntensity, stopping a light at a mirror whose far
 * side is already brighter. MagicMirrorCalculator reads the merged grid to report whether a mirror
 * wall counts as passable from a given side.
 */
using UnityEngine;
using UnityEngine.UI;

public class LightManager : MonoBehaviour
{

    /// <summary>
    /// Inspector settings for one light. Awake derives posX, posY and way from pos and wayList, and
    /// the rest of this class uses only the derived fields, so PlayerChecker moves a light by
    /// writing posX and posY directly.
    /// </summary>
    [System.Serializable]
    public class LightInformation
    {
        /// <summary>
        /// Inspector direction choice. Awake maps it to the numeric way code used by the tracer
        /// (Right 0, Up 1, Left 2, Down 3), which is not the declaration order.
        /// </summary>
        public enum WayList
        {
            Right, Left, Up, Down
        }
        [Tooltip("ライトの初期マス座標を入力してください")]
        public Vector2 pos;
        [Tooltip("ライトの初期照射方向を選択してください")]
        public WayList wayList;
        [Tooltip("ライトの強度を入力してください")]
        public int strength;
        [HideInInspector]
        public int posX;
        [HideInInspector]
        public int posY;
        [HideInInspector]
        public int way;
        [HideInInspector]
        public bool isChecking;
        public LightInformation(bool isChecking)
        {
            this.isChecking = isChecking;
        }
    }
    public LightInformation[] lightInformation;
    public GameObject groundParent;
    public GameObject wallParent;
    public GameObject lightParent;
    /// <summary>
    /// Tile codes per [x, y]: 0 for no tile or an inactive one, 1 for normal ground, and 2 to 5 for
    /// the glass corner tags TopRight, TopLeft, BottomLeft and BottomRight. An active tile with any
    /// other tag also stays 0.
    /// </summary>
    private int[,] ground;
    /// <summary>
    /// Edge codes per [x, y, side]. Side 0 is the edge below tile (x, y) and side 1 the edge to its
    /// left, so each size is one larger to fit the top and right outer edges. 1 is a normal wall, 2
    /// glass, 3 a magic mirror and 0 no wall.
    /// </summary>
    private int[,,] wall;
    [HideInInspector]
    public GameObject[,,] checkGameObjectWall;
    private GameObject[,] checkGameObjectGround;
    /// <summary>
    /// Text objects that Start fills with each tile's lightIntensity; null entries are skipped.
    /// </summary>
    private GameObject[,] checkGameObjectText;
    /// <summary>
    /// Per light and tile, the strength this light gave the tile during the merge pass. At a mirror
    /// it is compared with the combined light on the far side.
    /// </summary>
    private int[,,] preLightIntensity;
    /// <summary>
    /// Per light and segment number, the two tiles on either side of the magic mirror that closes
    /// the segment: [.., 0] is the tile before the mirror and [.., 1] the tile after it.
    /// </summary>
    private Block[,,] block;
    [HideInInspector]
    public int stageSizeX = 15;
    [HideInInspector]
    public int stageSizeY = 15;
    private int wallKind;
    /// <summary>
    /// Floor of 4 for the segment count. Awake raises it to the strongest light, because every step
    /// can cross at most one mirror, so strength n gives at most n + 1 segments.
    /// </summary>
    private int maxLightStrength = 4;
    /// <summary>
    /// Trace record of one light on one tile. It holds the direction the beam leaves in (4 means
    /// not reached), its strength there, the tile it steps into next, and whether the beam ends
    /// here. It also holds the tile's segment number and whether a magic mirror lies on its exit
    /// edge.
    /// </summary>
    public class SquareInformation
    {
        public int way;
        public int strength;
        public int nextSquareX;
        public int nextSquareY;
        public bool isEnd;
        public int block;
        public bool isBlockEnd;
        public SquareInformation(int way, int strength, int nextSquareX, int nextSquareY, bool isEnd,int block,bool isBlockEnd)
        {
            this.way = way;
            this.strength = strength;
            this.nextSquareX = nextSquareX;
            this.nextSquareY = nextSquareY;
            this.isEnd = isEnd;
            this.block = block;
            this.isBlockEnd = isBlockEnd;
        }
    }
    public class Block
    {
        public int posX;
        public int posY;
    }
    /// <summary>
    /// Grid position of one magic mirror wall. posW is the side index into wall: 0 for below the
    /// tile, 1 for its left.
    /// </summary>
    public class MagicMirror
    {
        public int posX;
        public int posY;
        public int posW;
    }
    /// <summary>
    /// Per [light, x, y] trace from the first pass of LightIntensityCalculator. The objects are
    /// created once in Awake and reset in place on each calculation.
    /// </summary>
    private SquareInformation[,,] provisionalLightIntensity;
    [HideInInspector]
    public int[,] lightIntensity;
    [HideInInspector]
    public int magicMirrorNum = 0;
    [HideInInspector]
    public MagicMirror[] magicMirror;
    /// <summary>
    /// oldCheck is the tile the beam stands on and nowCheck the tile it steps into. Both are shared
    /// by every light, so they are reset from the light's position at each light's first step.
    /// </summary>
    private int oldCheckPosX;
    private int oldCheckPosY;
    private int nowCheckPosX;
    private int nowCheckPosY;
    /// <summary>
    /// Marks the first step of each light in the trace pass; isFirst2 does the same in the merge
    /// pass.
    /// </summary>
    private bool isFirst1 = true;
    private bool isFirst2 = true;
    public GameObject lightIntensityCanvas;
    /// <summary>
    /// Side argument for MagicMirrorCalculator. PlayerChecker passes minus when the player is on
    /// the higher-z side of a side-0 mirror and plus otherwise.
    /// </summary>
    public enum LightWayList
    {
        plus,minus
    }
    private int blockNum;
    /// <summary>
    /// Cursor tile of the merge pass, following nextSquare links from the start of the current
    /// segment.
    /// </summary>
    private int nextCheckX;
    private int nextCheckY;
    /// <summary>
    /// Fills the grids that both calculators read. Start runs the first calculation afterwards, and
    /// PlayerChecker's Start reads magicMirrorNum and checkGameObjectWall.
    /// </summary>
    private void Awake()
    {
        foreach(var item in lightInformation)
        {
            if (item.strength > maxLightStrength) maxLightStrength = item.strength;
            // pos is rounded to the nearest tile, so (2.4, 3.6) gives tile (2, 4).
            item.posX = Mathf.RoundToInt(item.pos.x);
            item.posY = Mathf.RoundToInt(item.pos.y);
            switch (item.wayList)
            {
                case LightInformation.WayList.Right:
                    item.way = 0;
                    break;
                case LightInformation.WayList.Left:
                    item.way = 2;
                    break;
                case LightInformation.WayList.Up:
                    item.way = 1;
                    break;
                case LightInformation.WayList.Down:
                    item.way = 3;
                    break;
            }
        }



        ground = new int[stageSizeX, stageSizeY];
        wall = new int[stageSizeX + 1, stageSizeY + 1, 2];
        checkGameObjectGround = new GameObject[stageSizeX, stageSizeY];
        checkGameObjectWall = new GameObject[stageSizeX + 1, stageSizeY + 1, 2];
        checkGameObjectText = new GameObject[stageSizeX, stageSizeY];
        // One layer per light in lightInformation, so the number of lights is fixed once Awake has
        // run.
        provisionalLightIntensity = new SquareInformation[lightInformation.Length, stageSizeX, stageSizeY];
        preLightIntensity = new int[lightInformation.Length, stageSizeX, stageSizeY];
        // Segment numbers run from 1 to maxLightStrength + 1, hence maxLightStrength + 2 slots
        // with slot 0 unused.
        block = new Block[lightInformation.Length,maxLightStrength + 2, 2];
        lightIntensity = new int[stageSizeX, stageSizeY];
        for (int i = 0; i < stageSizeX; i++)
        {
            for (int s = 0; s < stageSizeY; s++)
            {
                checkGameObjectGround[i, s] = GameObject.Find("Ground" + i.ToString() + "-" + s.ToString());
                checkGameObjectText[i, s] = GameObject.Find("LightIntensityText" + i.ToString() + "-" + s.ToString());
                // A tile with no object found, or with an inactive object, is coded 0 and ends any
                // beam that enters it.
                if (checkGameObjectGround[i, s] != null)
                {
                    if (checkGameObjectGround[i, s].activeSelf == true)
                    {
                        switch (checkGameObjectGround[i, s].tag)
                        {
                            case "NormalGround":
                                ground[i, s] = 1;
                                break;
                            case "TopRightGlassGround":
                                ground[i, s] = 2;
                                break;
                            case "TopLeftGlassGround":
                                ground[i, s] = 3;
                                break;
                            case "BottomLeftGlassGround":
                                ground[i, s] = 4;
                                break;
                            case "BottomRightGlassGround":
                                ground[i, s] = 5;
                                break;
                        }    
                    }
                    else
                    {
                        ground[i, s] = 0;
                    }
                }
                else
                {
                    ground[i, s] = 0;
                }
                
            }
        }
        // Indices up to stageSize are searched, so the outermost right and top edges (index
        // stageSizeX or stageSizeY) are loaded too.
        for (int i = 0; i <= stageSizeX; i++)
        {
            for (int s = 0; s <= stageSizeY; s++)
            {
                for (int k = 0; k < 2; k++)
                {
                    // Wall{x}-{y}-{side} names follow the same [x, y, side] layout as wall.
                    checkGameObjectWall[i, s, k] = GameObject.Find("Wall" + i.ToString() + "-" + s.ToString() + "-" + k.ToString());
                    if (checkGameObjectWall[i, s, k] != null)
                    {
                        if (checkGameObjectWall[i, s, k].activeSelf == true)
                        {
                            switch (checkGameObjectWall[i, s, k].tag)
                            {
                                case "NormalWall":
                                    wall[i, s, k] = 1;
                                    break;
                                case "GlassWall":
                                    wall[i, s, k] = 2;
                                    break;
                                case "MagicMirrorWall":
                                    wall[i, s, k] = 3;
                                    // Mirrors are appended in scan order (x outer, then y, then
                                    // side). PlayerChecker indexes its own mirror arrays in this
                                    // order.
                                    System.Array.Resize(ref magicMirror, magicMirrorNum + 1);
                                    magicMirror[magicMirrorNum] = new MagicMirror();
                                    magicMirror[magicMirrorNum].posX = i;
                                    magicMirror[magicMirrorNum].posY = s;
                                    magicMirror[magicMirrorNum].posW = k;
                                    magicMirrorNum++;
                                    break;
                            }
                        }
                        else
                        {
                            wall[i, s, k] = 0;
                        }
                    }
                    else
                    {
                        wall[i, s, k] = 0;
                    }
                }
                
                // The bound check is needed because this loop also visits the extra edge row and
                // column, which lightIntensity does not have.
                if (i < stageSizeX && s < stageSizeY) lightIntensity[i, s] = 0;
            }
        }
        // Block objects exist only for segment numbers 1 and up. Slot 0 stays null and is never
        // read, because the merge pass reads block[.., n - 1] only when n is above 1.
        for (int i = 0; i < lightInformation.Length; i++)
        {
            for (int s = 1; s < maxLightStrength + 2; s++)
            {
                for (int k = 0; k < 2; k++)
                {
                    block[i, s, k] = new Block();
                }
            }
        }
        for (int i = 0; i < provisionalLightIntensity.GetLength(0); i++)
        {
            for (int s = 0; s < provisionalLightIntensity.GetLength(1); s++)
            {
                for (int k = 0; k < provisionalLightIntensity.GetLength(2); k++)
                {
                    // way 4 is the not-reached marker. The calculator resets each record to these
                    // values before every run.
                    provisionalLightIntensity[i, s, k] = new SquareInformation(4,0,0,0,false,0,false);
                }
            }
        }


    }
    /// <summary>
    /// Runs the first calculation and writes each tile's value into its text object once.
    /// </summary>
    void Start()
    {

        LightIntensityCalculator();
        for(int i = 0; i < stageSizeX; i++)
        {
            for (int j = 0; j < stageSizeY; j++)
            {
                if (checkGameObjectText[i, j] != null)
                {
                    checkGameObjectText[i, j].GetComponent<Text>().text = lightIntensity[i, j].ToString();
                }
                
            }
        }
        
    }

    // Update is called once per frame
    void Update()
    {

    }
    /// <summary>
    /// Recomputes lightIntensity from the current lightInformation in two passes. The first walks
    /// each light alone, writing a SquareInformation for each tile reached and numbering segments
    /// at magic mirrors. The second merges all lights segment number by segment number, so every
    /// light's segment n is added before any light is tested at the mirror closing segment n.
    /// PlayerChecker calls this again whenever a carried light changes tile.
    /// </summary>
    public void LightIntensityCalculator()
    {
        // Resets every light's record and the combined light, because the player may have moved
        // a light since the last call.
        System.Array.Clear(lightIntensity, 0, lightIntensity.Length);
        for (int i = 0; i < provisionalLightIntensity.GetLength(0); i++)
        {
            for (int j = 0; j < provisionalLightIntensity.GetLength(1); j++)
            {
                for (int k = 0; k < provisionalLightIntensity.GetLength(2); k++)
                {
                    provisionalLightIntensity[i, j, k].way = 4;
                    provisionalLightIntensity[i, j, k].strength = 0;
                    provisionalLightIntensity[i, j, k].isEnd = false;
                    provisionalLightIntensity[i, j, k].block = 0;
                    provisionalLightIntensity[i, j, k].isEnd = false;
                    provisionalLightIntensity[i, j, k].isBlockEnd = false;
                }
            }
        }

        //フラグ初期化
        for (int lightNum = 0; lightNum < lightInformation.Length; lightNum++)
        {
            // blockNum is the current segment number for this light. It starts at 1 and
            // increases each time the beam passes a magic mirror.
            isFirst1 = true;
            blockNum = 1;
            lightInformation[lightNum].isChecking = true;
            // Each iteration moves the beam one tile and costs one unit of strength. Setting
            // lightStrength to 0 in the body ends the loop after the decrement, and the wall break
            // ends it at once.
            for (int lightStrength = lightInformation[lightNum].strength; lightStrength > 0; lightStrength--)
            {

                if (isFirst1)//光源探知
                {

                    // The source tile gets the full strength and the light's own direction, and
                    // nowCheck is moved one tile ahead of oldCheck.
                    provisionalLightIntensity[lightNum, lightInformation[lightNum].posX, lightInformation[lightNum].posY].strength = lightStrength;
                    provisionalLightIntensity[lightNum, lightInformation[lightNum].posX, lightInformation[lightNum].posY].way = lightInformation[lightNum].way;
                    oldCheckPosX = lightInformation[lightNum].posX;//光源位置格納
                    oldCheckPosY = lightInformation[lightNum].posY;
                    nowCheckPosX = lightInformation[lightNum].posX;
                    nowCheckPosY = lightInformation[lightNum].posY;
                    switch (lightInformation[lightNum].way)
                    {
                        case 0:
                            provisionalLightIntensity[lightNum, lightInformation[lightNum].posX, lightInformation[lightNum].posY].nextSquareX = lightInformation[lightNum].posX + 1;
                            provisionalLightIntensity[lightNum, lightInformation[lightNum].posX, lightInformation[lightNum].posY].nextSquareY = lightInformation[lightNum].posY;
                            nowCheckPosX++;
                            break;


                        case 1:
                            provisionalLightIntensity[lightNum, lightInformation[lightNum].posX, lightInformation[lightNum].posY].nextSquareX = lightInformation[lightNum].posX;
                            provisionalLightIntensity[lightNum, lightInformation[lightNum].posX, lightInformation[lightNum].posY].nextSquareY = lightInformation[lightNum].posY + 1;
                            nowCheckPosY++;
                            break;


                        case 2:
                            provisionalLightIntensity[lightNum, lightInformation[lightNum].posX, lightInformation[lightNum].posY].nextSquareX = lightInformation[lightNum].posX - 1;
                            provisionalLightIntensity[lightNum, lightInformation[lightNum].posX, lightInformation[lightNum].posY].nextSquareY = lightInformation[lightNum].posY;
                            nowCheckPosX--;
                            break;

                        case 3:
                            provisionalLightIntensity[lightNum, lightInformation[lightNum].posX, lightInformation[lightNum].posY].nextSquareX = lightInformation[lightNum].posX;
                            provisionalLightIntensity[lightNum, lightInformation[lightNum].posX, lightInformation[lightNum].posY].nextSquareY = lightInformation[lightNum].posY - 1;
                            nowCheckPosY--;
                            break;
                    }
                    isFirst1 = false;
                }

                // Reads the edge between oldCheck and the tile in its exit direction: the left
                // edge of tile x + 1 for right, the bottom edge of tile y + 1 for up, and the
                // tile's own left or bottom edge for left and down. Glass walls (2) take no branch
                // below and let the beam through like no wall.
                switch (provisionalLightIntensity[lightNum, oldCheckPosX, oldCheckPosY].way)//壁
                {
                    case 0:
                        wallKind = wall[oldCheckPosX + 1, oldCheckPosY, 1];
                        break;
                    case 1:
                        wallKind = wall[oldCheckPosX, oldCheckPosY + 1, 0];
                        break;
                    case 2:
                        wallKind = wall[oldCheckPosX, oldCheckPosY, 1];
                        break;
                    case 3:
                        wallKind = wall[oldCheckPosX, oldCheckPosY, 0];
                        break;
                }
                // Each tile the beam leaves is stamped with the current segment number before a
                // mirror on its exit edge raises that number, so the tile before a mirror belongs
                // to the earlier segment.
                provisionalLightIntensity[lightNum, oldCheckPosX, oldCheckPosY].block = blockNum;
                // A magic mirror neither stops nor turns the beam; it records the tiles on both
                // sides and starts the next segment. Example: a mirror between (4, 3) and (5, 3)
                // with the beam moving right gives block[light, 1, 0] = (4, 3) and block[light, 1,
                // 1] = (5, 3), and (5, 3) is then stamped as segment 2.
                if (wallKind == 3)
                {
                    provisionalLightIntensity[lightNum, oldCheckPosX, oldCheckPosY].isBlockEnd = true;
                    block[lightNum, blockNum, 0].posX = oldCheckPosX;
                    block[lightNum, blockNum, 0].posY = oldCheckPosY;
                    block[lightNum, blockNum, 1].posX = nowCheckPosX;
                    block[lightNum, blockNum, 1].posY = nowCheckPosY;
                    blockNum++;
                }

                // A normal wall ends the beam on the tile in front of it. That tile keeps its
                // strength and gets isEnd, and nothing beyond it is written.
                if (wallKind == 1)
                {
                    Debug.Log("壁で光が遮断されました。");
                    provisionalLightIntensity[lightNum, oldCheckPosX, oldCheckPosY].isEnd = true;
                    break;
                }
                switch (provisionalLightIntensity[lightNum, oldCheckPosX, oldCheckPosY].way)
                {
                    case 0://light right
                        // Light looks up the ground of the tile it enters. Right-moving light is
                        // turned down by glass 2 and up by glass 5, and glass 3 and 4 block it.
                        switch (ground[nowCheckPosX, nowCheckPosY])
                        {
                            // An empty tile ends the beam: the tile being left gets isEnd and the
                            // empty tile is not written.
                            case 0:
                                lightStrength = 0;
                                provisionalLightIntensity[lightNum, oldCheckPosX, oldCheckPosY].isEnd = true;
                                break;
                            case 1:
                                // The entered tile gets one less than the current strength, keeps
                                // the direction and links to the tile after it.
                                provisionalLightIntensity[lightNum, nowCheckPosX, nowCheckPosY].strength = lightStrength - 1;
                                provisionalLightIntensity[lightNum, nowCheckPosX, nowCheckPosY].way = 0;
                                provisionalLightIntensity[lightNum, nowCheckPosX, nowCheckPosY].nextSquareX = nowCheckPosX + 1;
                                provisionalLightIntensity[lightNum, nowCheckPosX, nowCheckPosY].nextSquareY = nowCheckPosY;
                                nowCheckPosX++;
                                break;
                            case 2:
                                // A turned beam keeps losing one per tile. The glass tile itself
                                // takes the reduced strength and the new direction.
                                provisionalLightIntensity[lightNum, nowCheckPosX, nowCheckPosY].strength = lightStrength - 1;
                                provisionalLightIntensity[lightNum, nowCheckPosX, nowCheckPosY].way = 3;
                                provisionalLightIntensity[lightNum, nowCheckPosX, nowCheckPosY].nextSquareX = nowCheckPosX;
                                provisionalLightIntensity[lightNum, nowCheckPosX, nowCheckPosY].nextSquareY = nowCheckPosY - 1;
                                nowCheckPosY--;
                                break;
                            case 3:
                                lightStrength = 0;
                                provisionalLightIntensity[lightNum, oldCheckPosX, oldCheckPosY].isEnd = true;
                                break;
                            case 4:
                                lightStrength = 0;
                                provisionalLightIntensity[lightNum, oldCheckPosX, oldCheckPosY].isEnd = true;
                                break;
                            case 5:
                                provisionalLightIntensity[lightNum, nowCheckPosX, nowCheckPosY].strength = lightStrength - 1;
                                provisionalLightIntensity[lightNum, nowCheckPosX, nowCheckPosY].way = 1;
                                provisionalLightIntensity[lightNum, nowCheckPosX, nowCheckPosY].nextSquareX = nowCheckPosX;
                                provisionalLightIntensity[lightNum, nowCheckPosX, nowCheckPosY].nextSquareY = nowCheckPosY + 1;
                                nowCheckPosY++;
                                break;
                        }
                        // oldCheck follows one step behind nowCheck, into the tile just entered.
                        oldCheckPosX++;
                        break;


                    case 1://light up
                        // Up-moving light is turned left by glass 2 and right by glass 3; glass 4
                        // and 5 block it.
                        switch (ground[nowCheckPosX, nowCheckPosY])
                        {
                            case 0:
                                lightStrength = 0;
                                provisionalLightIntensity[lightNum, oldCheckPosX, oldCheckPosY].isEnd = true;
                                break;
                            case 1:
                                provisionalLightIntensity[lightNum, nowCheckPosX, nowCheckPosY].strength = lightStrength - 1;
                                provisionalLightIntensity[lightNum, nowCheckPosX, nowCheckPosY].way = 1;
                                provisionalLightIntensity[lightNum, nowCheckPosX, nowCheckPosY].nextSquareX = nowCheckPosX;
                                provisionalLightIntensity[lightNum, nowCheckPosX, nowCheckPosY].nextSquareY = nowCheckPosY + 1;
                                nowCheckPosY++;
                                break;
                            case 2:
                                provisionalLightIntensity[lightNum, nowCheckPosX, nowCheckPosY].strength = lightStrength - 1;
                                provisionalLightIntensity[lightNum, nowCheckPosX, nowCheckPosY].way = 2;
                                provisionalLightIntensity[lightNum, nowCheckPosX, nowCheckPosY].nextSquareX = nowCheckPosX - 1;
                                provisionalLightIntensity[lightNum, nowCheckPosX, nowCheckPosY].nextSquareY = nowCheckPosY;
                                nowCheckPosX--;
                                break;
                            case 3:
                                provisionalLightIntensity[lightNum, nowCheckPosX, nowCheckPosY].strength = lightStrength - 1;
                                provisionalLightIntensity[lightNum, nowCheckPosX, nowCheckPosY].way = 0;
                                provisionalLightIntensity[lightNum, nowCheckPosX, nowCheckPosY].nextSquareX = nowCheckPosX + 1;
                                provisionalLightIntensity[lightNum, nowCheckPosX, nowCheckPosY].nextSquareY = nowCheckPosY;
                                nowCheckPosX++;
                                break;
                            case 4:
                                lightStrength = 0;
                                provisionalLightIntensity[lightNum, oldCheckPosX, oldCheckPosY].isEnd = true;
                                break;
                            case 5:
                                lightStrength = 0;
                                provisionalLightIntensity[lightNum, oldCheckPosX, oldCheckPosY].isEnd = true;
                                break;
                        }
                        oldCheckPosY++;
                        break;


                    case 2://light left
                        // Left-moving light is turned down by glass 3 and up by glass 4; glass 2
                        // and 5 block it.
                        switch (ground[nowCheckPosX, nowCheckPosY])
                        {
                            case 0:
                                lightStrength = 0;
                                provisionalLightIntensity[lightNum, oldCheckPosX, oldCheckPosY].isEnd = true;
                                break;
                            case 1:
                                provisionalLightIntensity[lightNum, nowCheckPosX, nowCheckPosY].strength = lightStrength - 1;
                                provisionalLightIntensity[lightNum, nowCheckPosX, nowCheckPosY].way = 2;
                                provisionalLightIntensity[lightNum, nowCheckPosX, nowCheckPosY].nextSquareX = nowCheckPosX - 1;
                                provisionalLightIntensity[lightNum, nowCheckPosX, nowCheckPosY].nextSquareY = nowCheckPosY;
                                nowCheckPosX--;
                                break;
                            case 2:
                                lightStrength = 0;
                                provisionalLightIntensity[lightNum, oldCheckPosX, oldCheckPosY].isEnd = true;
                                break;
                            case 3:
                                provisionalLightIntensity[lightNum, nowCheckPosX, nowCheckPosY].strength = lightStrength - 1;
                                provisionalLightIntensity[lightNum, nowCheckPosX, nowCheckPosY].way = 3;
                                provisionalLightIntensity[lightNum, nowCheckPosX, nowCheckPosY].nextSquareX = nowCheckPosX;
                                provisionalLightIntensity[lightNum, nowCheckPosX, nowCheckPosY].nextSquareY = nowCheckPosY - 1;
                                nowCheckPosY--;
                                break;
                            case 4:
                                provisionalLightIntensity[lightNum, nowCheckPosX, nowCheckPosY].strength = lightStrength - 1;
                                provisionalLightIntensity[lightNum, nowCheckPosX, nowCheckPosY].way = 1;
                                provisionalLightIntensity[lightNum, nowCheckPosX, nowCheckPosY].nextSquareX = nowCheckPosX;
                                provisionalLightIntensity[lightNum, nowCheckPosX, nowCheckPosY].nextSquareY = nowCheckPosY + 1;
                                nowCheckPosY++;
                                break;
                            case 5:
                                lightStrength = 0;
                                provisionalLightIntensity[lightNum, oldCheckPosX, oldCheckPosY].isEnd = true;
                                break;
                        }
                        // oldCheck moves in the direction of the tile it left, which lands it on
                        // the entered tile even when the beam turns there.
                        oldCheckPosX--;
                        break;

                    case 3://light down
                        // Down-moving light is turned right by glass 4 and left by glass 5; glass
                        // 2 and 3 block it.
                        switch (ground[nowCheckPosX, nowCheckPosY])
                        {
                            case 0:
                                lightStrength = 0;
                                provisionalLightIntensity[lightNum, oldCheckPosX, oldCheckPosY].isEnd = true;
                                break;
                            case 1:
                                provisionalLightIntensity[lightNum, nowCheckPosX, nowCheckPosY].strength = lightStrength - 1;
                                provisionalLightIntensity[lightNum, nowCheckPosX, nowCheckPosY].way = 3;
                                provisionalLightIntensity[lightNum, nowCheckPosX, nowCheckPosY].nextSquareX = nowCheckPosX;
                                provisionalLightIntensity[lightNum, nowCheckPosX, nowCheckPosY].nextSquareY = nowCheckPosY - 1;
                                nowCheckPosY--;
                                break;
                            case 2:
                                lightStrength = 0;
                                provisionalLightIntensity[lightNum, oldCheckPosX, oldCheckPosY].isEnd = true;
                                break;
                            case 3:
                                lightStrength = 0;
                                provisionalLightIntensity[lightNum, oldCheckPosX, oldCheckPosY].isEnd = true;
                                break;
                            case 4:
                                provisionalLightIntensity[lightNum, nowCheckPosX, nowCheckPosY].strength = lightStrength - 1;
                                provisionalLightIntensity[lightNum, nowCheckPosX, nowCheckPosY].way = 0;
                                provisionalLightIntensity[lightNum, nowCheckPosX, nowCheckPosY].nextSquareX = nowCheckPosX + 1;
                                provisionalLightIntensity[lightNum, nowCheckPosX, nowCheckPosY].nextSquareY = nowCheckPosY;
                                nowCheckPosX++;
                                break;
                            case 5:
                                provisionalLightIntensity[lightNum, nowCheckPosX, nowCheckPosY].strength = lightStrength - 1;
                                provisionalLightIntensity[lightNum, nowCheckPosX, nowCheckPosY].way = 2;
                                provisionalLightIntensity[lightNum, nowCheckPosX, nowCheckPosY].nextSquareX = nowCheckPosX - 1;
                                provisionalLightIntensity[lightNum, nowCheckPosX, nowCheckPosY].nextSquareY = nowCheckPosY;
                                nowCheckPosX--;
                                break;
                        }
                        oldCheckPosY--;
                        break;

                }
            }
        }
        
        // Merge pass with maxMirrorNum as the segment number. A light's segment is added only
        // while isChecking holds, so once a light ends or is held back at a mirror, its later
        // segments never reach lightIntensity.
        for(int maxMirrorNum = 1; maxMirrorNum < maxLightStrength + 2; maxMirrorNum++)
        {
            for (int lightNum = 0; lightNum < lightInformation.Length; lightNum++)
            {

                if (lightInformation[lightNum].isChecking)
                {
                    isFirst2 = true;
                    for (int lightStrength = lightInformation[lightNum].strength; lightStrength > 0; lightStrength--)
                    {
                        // Segment 1 starts at the light source; a later segment starts at the tile
                        // just past the mirror that closed the previous one.
                        if (isFirst2 && maxMirrorNum == 1)
                        {
                            nextCheckX = lightInformation[lightNum].posX;
                            nextCheckY = lightInformation[lightNum].posY;
                            isFirst2 = false;
                        }
                        else if(isFirst2)
                        {
                            nextCheckX = block[lightNum, maxMirrorNum - 1, 1].posX;
                            nextCheckY = block[lightNum, maxMirrorNum - 1, 1].posY;
                            isFirst2 = false;
                        }
                        // Reaching the beam's last tile clears isChecking, so later segments and
                        // the mirror test skip this light. This walk keeps rewriting the same tile
                        // until its steps run out.
                        if (provisionalLightIntensity[lightNum, nextCheckX, nextCheckY].isEnd)
                        {
                            lightInformation[lightNum].isChecking = false;
                            
                        }
                        preLightIntensity[lightNum, nextCheckX, nextCheckY] = provisionalLightIntensity[lightNum, nextCheckX, nextCheckY].strength;
                        

                        // Tiles keep the maximum over all lights, not the sum: two lights giving 2
                        // and 3 to a tile leave 3.
                        if(lightIntensity[nextCheckX, nextCheckY] < preLightIntensity[lightNum, nextCheckX, nextCheckY])
                        {
                            
                            lightIntensity[nextCheckX, nextCheckY] = preLightIntensity[lightNum, nextCheckX, nextCheckY];
                        }

                        // Stops on the tile before this segment's mirror. The far side is added
                        // only if the light passes the test below and its next segment is walked.
                        if(provisionalLightIntensity[lightNum, nextCheckX, nextCheckY].isBlockEnd && block[lightNum, maxMirrorNum,0].posX == nextCheckX && block[lightNum, maxMirrorNum, 0].posY == nextCheckY)
                        {
                            break;
                        }
                        // The beam's last tile, left with no light, has no tile after it.
                        if (!provisionalLightIntensity[lightNum, nextCheckX, nextCheckY].isEnd && provisionalLightIntensity[lightNum, nextCheckX, nextCheckY].strength > 0)
                        {
                            (nextCheckX, nextCheckY) = (provisionalLightIntensity[lightNum, nextCheckX, nextCheckY].nextSquareX,
                                                        provisionalLightIntensity[lightNum, nextCheckX, nextCheckY].nextSquareY);
                            
                        }
                    }
                }
            }
            // Mirror test after every light has added segment maxMirrorNum. A light that reached
            // its mirror with less strength than the combined light already on the far tile stops
            // there. Example: arriving with 1 while another light gave the far tile 2 ends it;
            // arriving with 2 against 2 lets it go on.
            for (int a = 0; a < lightInformation.Length; a++)
            {
                if (preLightIntensity[a, block[a,maxMirrorNum,0].posX, block[a,maxMirrorNum,0].posY] < lightIntensity[block[a,maxMirrorNum,1].posX, block[a,maxMirrorNum,1].posY] && lightInformation[a].isChecking)
                {
                    lightInformation[a].isChecking = false;
                }
                
            }
        }
        
    }
    /// <summary>
    /// Returns whether the magic mirror at world position pos counts as passable for the given
    /// side, comparing the merged lightIntensity of the two tiles it separates. It returns false
    /// when pos matches no recorded mirror or lies on the outer bottom or left edge.
    /// </summary>
    public bool MagicMirrorCalculator(Vector3 pos, LightWayList way)
    {
        int checkPointFirst = 0;
        int checkPointSecond = 0;
        float checkPosX = 0;
        float checkPosY = 0;
        int checkMirrorDirection = 0;
        bool isPass = false;
        // World x maps to a tile and a wall side: a wall near x = i - 0.5 is the side-1 edge left
        // of tile i, and one near x = i is a side-0 edge. Example: a mirror at x 3, z 4.5 falls in
        // the 2.8 to 3.2 band for x and the 4.3 to 4.7 band for z, giving wall[3, 5, 0], between
        // tiles (3, 4) and (3, 5).
        for(int i = 0; i < stageSizeX; i++)
        {
            if(-0.7 + i < pos.x && pos.x < -0.3 + i)
            {
                checkPosX = i;
                checkMirrorDirection = 1;
            }
            if(-0.2 + i < pos.x && pos.x < 0.2 + i)
            {
                checkPosX = i;
                checkMirrorDirection = 0;
            }
        }
        for(int i = 0; i < stageSizeY; i++)
        {
            if(-0.7 + i < pos.z && pos.z < -0.3 + i)
            {
                checkPosY = i;
            }
            if (-0.2 + i < pos.z && pos.z < 0.2 + i)
            {
                checkPosY = i;
            }
        }
        // Index 0 on the matching axis is the outer edge, where the neighbour read below would be
        // at index -1. Such a mirror is only logged and reported as not passable.
        if(checkPosX == 0 && checkMirrorDirection == 1)
        {
            Debug.Log("ステージの最外周囲の壁にはマジックミラーを設定しないでください");
        }
        else if (checkPosY == 0 && checkMirrorDirection == 0)
        {
            Debug.Log("ステージの最外周囲の壁にはマジックミラーを設定しないでください");
        }
        else
        {
            
            for (int m = 0; m < magicMirrorNum; m++)
            {
                for (int i = 0; i < stageSizeX; i++)
                {
                    for (int j = 0; j < stageSizeY; j++)
                    {
                        if (magicMirror[m].posX == checkPosX && magicMirror[m].posY == checkPosY && magicMirror[m].posW == checkMirrorDirection)
                        {
                            // For side 0 the first tile lies above the wall (y) and the second
                            // below it (y - 1). For side 1 the first lies to the right (x) and the
                            // second to the left (x - 1).
                            if (checkMirrorDirection == 0)
                            {
                                checkPointFirst = lightIntensity[magicMirror[m].posX, magicMirror[m].posY];
                                checkPointSecond = lightIntensity[magicMirror[m].posX, magicMirror[m].posY - 1];
                            }
                            else if (checkMirrorDirection == 1)
                            {
                                checkPointFirst = lightIntensity[magicMirror[m].posX, magicMirror[m].posY];
                                checkPointSecond = lightIntensity[magicMirror[m].posX - 1, magicMirror[m].posY];
                            }

                            // Way minus passes when the first side is no brighter than the second,
                            // way plus when the second is no brighter than the first.
                            if (checkPointFirst < checkPointSecond)
                            {
                                if (way == LightWayList.minus)
                                {
                                    isPass = true;
                                    break;
                                }
                                else
                                {
                                    isPass = false;
                                    break;
                                }
                            }
                            else if (checkPointFirst > checkPointSecond)
                            {
                                // Example: first 3 and second 1 passes only for plus, so
                                // PlayerChecker shows glass to a player on the y - 1 side.
                                if (way == LightWayList.plus)
                                {
                                    isPass = true;
                                    break;
                                }
                                else
                                {
                                    isPass = false;
                                    break;
                                }
                            }
                            else if (checkPointFirst == checkPointSecond)
                            {
                                isPass = true;
                                break;
                            }



                        }
                    }

                }
            }
        }
       
        // isPass stays false when no mirror matches both the position and the side.
        return isPass;
    }
    
}
