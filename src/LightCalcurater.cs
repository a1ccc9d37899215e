/*
 * Computes a light level for every floor square from the stage's torches and exposes it for floor
 * shading and magic-mirror checks. Squares and walls share one grid at double resolution: square
 * (x, y) sits at (2x+1, 2y+1), and walls fill the cells between. Each torch's beam is walked
 * square by square, turned where the square's cell holds a non-Normal wall, and stopped when the
 * next cell does. Every square collects its contributions and keeps the strongest.
 * CalcLightIntensity needs GetWallMap to have run, and it then pushes the result to LightUpGround.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A light value at a position. Stored entries use stage coordinates, while a beam being walked
/// uses wall-map coordinates.
/// </summary>
public class SquareIntensity {
    public int strength;
    public Vector2Int pos = Vector2Int.zero;

    public SquareIntensity () {}

    public SquareIntensity (Vector2Int pos, int strength) {
        this.pos = pos;
        this.strength = strength;
    }
}

public class LightCalcurater : MonoBehaviour {
    private LightUpGround lightUp;
    // 実際の地形の大きさ
    private Vector2Int stageSize;
    // 内部で扱っている壁マップ大きさ
    private Vector2Int stageSizeInWallMap;
    private TorchInfo[] torchInfos;
    [HideInInspector]
    public WallInfo[,] wallMap;
    public int[,] lightIntensities;

    // Start is called before the first frame update
    void Start() {
        lightUp = GameObject.Find("GroundParent").GetComponent<LightUpGround>();
        stageSize = GameObject.Find("GameManagers").GetComponent<StageInfo>().size;
        // The last square, size − 1, converts to 2·size − 1, the highest wall-map index a beam
        // step may reach.
        stageSizeInWallMap = ConvertStageMapToWallMap(new Vector2Int(stageSize.x - 1, stageSize.y - 1));

        torchInfos = GameObject.Find("TorchParent").GetComponentsInChildren<TorchInfo>();

        // set wallMap
        GetWallMap();
        CalcLightIntensity();
    }

    // WallMapの取得
    private void GetWallMap() {
        // (x * 2 + 1) * (y * 2 + 1)でマップはでき上がる．
        wallMap = new WallInfo [stageSize.x * 2 + 1, stageSize.y * 2 + 1];
        WallInfo[] walls = GameObject.Find("WallParent").GetComponentsInChildren<WallInfo>();
        foreach (WallInfo i in walls) {
            // Each wall is placed by its own pos; a second wall with the same pos replaces the
            // first.
            wallMap[i.pos.x, i.pos.y] = i;
        }
    }

    // Update is called once per frame
    void Update() {
    }

    public void CalcLightIntensity() {
        var provisionalIntensities = CalcProvisionalIntensity();
        OverlapIntensity(provisionalIntensities);
        lightUp.UpdateEmissionColor();

        return;
    }

    private List<SquareIntensity>[,] CalcProvisionalIntensity() {
        List<SquareIntensity>[,] provisionalIntensities = new List<SquareIntensity> [stageSize.x, stageSize.y];
        for (int x = 0; x < stageSize.x; x++) {
            for (int y = 0; y < stageSize.y; y++) {
                provisionalIntensities[x, y] = new List<SquareIntensity>();
            }
        }

        // 初期状態から，光量を積み上げて行く構造への変更
        SquareIntensity tmp_intensity = new SquareIntensity();

        // tmp_intensity is one instance reused across all torches and steps, which is why each
        // stored entry below is created fresh.
        foreach (TorchInfo torch in torchInfos) {
            // TorchのStageMap上のWallMap上の距離を取得
            SquareIntensity[] tmp_torchDirections = torch.CalcTorchDefaultIntensity();
            // 進む方向の取得
            Vector2Int forwardDirection = tmp_torchDirections[1].pos - tmp_torchDirections[0].pos;

            bool firstFlag = true;

            for (int i = 0; i < torch.strength; i++) {
                // While firstFlag holds, each step converts the torch's own i-th square. After the
                // first turn, the beam instead advances two wall-map cells (one square) per step.
                // From wall (3,3) heading (1,0), the next square is wall (5,3).
                if (firstFlag) {
                    // Firstは無条件でST→WTはいけるはず
                    tmp_intensity.pos = ConvertStageMapToWallMap(tmp_torchDirections[i].pos);
                } else {
                    tmp_intensity.pos.x += forwardDirection.x * 2 ;
                    tmp_intensity.pos.y += forwardDirection.y * 2 ;
                }
                if (JudgeOutOfRange(tmp_intensity.pos)) {
                    // 範囲外だったら止める
                    break;
                }
                tmp_intensity.strength = tmp_torchDirections[i].strength;
                // WallMapに値が入っていて，Normal以外であった場合
                if (wallMap[tmp_intensity.pos.x, tmp_intensity.pos.y] != null
                 && wallMap[tmp_intensity.pos.x, tmp_intensity.pos.y].wallType != WallType.Normal) {
                    // 反射方向を定める
                    forwardDirection = TurnLightDirection(forwardDirection, wallMap[tmp_intensity.pos.x, tmp_intensity.pos.y].corner);

                    firstFlag = false;//正規化させるために
                }

                // A new object keeps the entry from following later changes to tmp_intensity. Wall
                // (5,3) is stored as square (2,1).
                SquareIntensity add_intensity = new SquareIntensity(ConvertWallMapToStageMap(tmp_intensity.pos), tmp_intensity.strength);
                provisionalIntensities[add_intensity.pos.x, add_intensity.pos.y].Add(add_intensity);

                // 次進むのが，WallMap的に考えて行けるか判定
                Vector2Int nextPos = tmp_intensity.pos + forwardDirection;
                // WallがNormal以外に置かれている場合，処理終了

                if ((wallMap[nextPos.x, nextPos.y] == null || wallMap[nextPos.x, nextPos.y].wallType == WallType.Normal) == false) {
                    // Reached when the cell between this square and the next holds a non-Normal
                    // wall; empty cells and Normal walls let the beam continue.
                    break;
                }
            }
        }
        return provisionalIntensities;

    }


    private bool JudgeOutOfRange(Vector2Int pos) {
        // Bounds are inclusive: with size 4 the limit is 7, so 0 through 7 pass and 8 is out.
        if (pos.x < 0 || stageSizeInWallMap.x< pos.x) {
            return true;
        }
        if (pos.y < 0 || stageSizeInWallMap.y < pos.y) {
            return true;
        }
        return false;
    }

    private void OverlapIntensity(List<SquareIntensity>[,] provisionalIntensities) {
        //stageSizeでlightIntensities作っときゃ煩わしいことにはなんないでしょ
        lightIntensities = new int [stageSize.x, stageSize.y];
        for (int i = 0; i < stageSize.x; i++) {
            for (int j = 0; j < stageSize.y; j++) {
                // nullを参照するとおかしくなるのでnull対策
                if (provisionalIntensities[i, j] == null) {
                    lightIntensities[i, j] = 0;
                    continue;
                }
                // The strongest contribution wins rather than a sum. Torches giving 3 and 2 leave
                // 3, and a square no beam reached stays 0.
                int max_strength = 0;
                for (int count = 0; count < provisionalIntensities[i, j].Count; count++) {
                    // 相対的な大きさを比較する。
                    max_strength = provisionalIntensities[i, j][count].strength > max_strength
                                 ? provisionalIntensities[i, j][count].strength
                                 : max_strength;
                }
                lightIntensities[i, j] = max_strength;
            }
        }
    }

    // MagicMirrorが通過できるか判定するメソッド
    public bool JudgeMagicMirrorPass(WallInfo magicMirror, Vector2Int direction) {
        // For a mirror at (4,3) and direction (1,0), the front is (3,3), which is square (1,1),
        // and the back is (5,3), which is square (2,1). The mirror passes when the front is no
        // brighter than the back.
        Vector2Int frontPos = ConvertWallMapToStageMap(magicMirror.pos - direction);// magicMirrorの進行方向の前の位置を取得
        Vector2Int backPos = ConvertWallMapToStageMap(magicMirror.pos + direction);// magicMirrorの進行方向の後ろの位置を取得

        // 光量を比較する
        return lightIntensities[frontPos.x, frontPos.y] <= lightIntensities [backPos.x, backPos.y];
    }

    // stageMap → WallMap のように呼び出す
    private Vector2Int ConvertStageMapToWallMap (Vector2Int stageMapPos) {
        return new Vector2Int (stageMapPos.x * 2 + 1, stageMapPos.y * 2 + 1);
    }
    // WallMap → StageMap のように呼び出す
    private Vector2Int ConvertWallMapToStageMap (Vector2Int wallMapPos) {
        // Integer division maps an even wall coordinate down: 4 gives 1, the square on its lower
        // side.
        return new Vector2Int( (wallMapPos.x - 1) / 2, (wallMapPos.y - 1) / 2);
    }

    private Vector2Int TurnLightDirection(Vector2Int direction, Corner corner) {
        Vector2Int TurnLeft() {
            //(0, 1) ->(-1, 0), (1, 0) ->(0, 1), (0, -1) ->(1, 0), and (-1, 0) ->(0, -1)
            return new Vector2Int(-direction.y, direction.x);
        }

        Vector2Int TurnRight() {
            //(0, 1) ->(1, 0), (1, 0) ->(0, -1), (0, -1) ->(-1, 0), and (-1, 0) ->(0, 1)
            return new Vector2Int(direction.y, -direction.x);
        }

        // Ｚ turns right on vertical travel and left on horizontal travel, and Ｎ does the reverse;
        // a Ｚ corner sends (0,1) to (1,0). Any other corner gives (0,0).
        switch (corner) {
            case Corner.Ｚ:
                return (direction.x == 0) ? TurnRight() : TurnLeft();

            case Corner.Ｎ:
                return (direction.x == 0) ? TurnLeft() : TurnRight();

            default:
                return new Vector2Int();
        }
    }

    public void OnLoad () {
        CalcLightIntensity();
    }

    public void OnRetry() {
        StartCoroutine(OnRetryCoroutine());
    }

    private IEnumerator OnRetryCoroutine () {
        // Recalculation runs 0.6 s after a retry.
        yield return new WaitForSeconds(0.6f);
        CalcLightIntensity();
        yield break;
    }
}
