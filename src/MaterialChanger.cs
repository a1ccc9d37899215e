/*
 * Updates the look of every magic mirror in the wall map relative to where the player stands. Each
 * mirror is judged with the player's side as its front, and the result goes to that mirror's
 * material setter.
 */
using UnityEngine;

public class MaterialChanger : MonoBehaviour {
    private LightCalcurater lightCalc;
    private Transform playerTrans;
    private Vector2Int playerWallMapPos;

    private Vector2Int direction;
    bool result;

    // Start is called before the first frame update
    void Start() {
        lightCalc = GameObject.Find("LightCalcurater").GetComponent<LightCalcurater>();
        playerTrans = GameObject.Find("Player").transform;
    }

    public void ChangeMaterial () {
        playerWallMapPos = GetPlayerPosV2I();
        // WallMapを走査してMagicMirrorを取得

        WallInfo[,] wallMap = lightCalc.wallMap;
        int ubounds0 = wallMap.GetUpperBound(0);// Xの上限
        int ubounds1 = wallMap.GetUpperBound(1);// Yの上限

        for (int x = wallMap.GetLowerBound(0); x <= ubounds0; x++) {
            for (int y = wallMap.GetLowerBound(1); y <= ubounds1; y++) {
                // nullなら無視
                if (wallMap[x, y] == null) {
                    continue;
                }
                // 今見ているWallMapがMagicMirrorだった場合にしか行わない処理
                if (wallMap[x, y].wallType == WallType.MagicMirror) {
                    //WallMapの位置情報から方向取得
                    if (wallMap[x, y].pos.x % 2 == 0) {
                        // An even x means the mirror lies between squares along x, so it is
                        // crossed horizontally, and the direction points from the player toward
                        // it. A mirror at (4,3) with the player at x 3 gives right, and the judge
                        // then treats (3,3) as the front.
                        direction = (playerWallMapPos.x < wallMap[x, y].pos.x) ? Vector2Int.right : Vector2Int.left;
                    } else {
                        direction = (playerWallMapPos.y < wallMap[x, y].pos.y) ? Vector2Int.up : Vector2Int.down;
                    }
                    result = lightCalc.JudgeMagicMirrorPass(wallMap[x, y], direction);
                    wallMap[x, y].SetMagicMirrorMaterial(result);
                }
            }
        }
    }

    private Vector2Int GetPlayerPosV2I () {
        // Uses the same mapping as ConvertStageMapToWallMap with one world unit per square, so
        // world (2, 0, 1) gives (5, 3).
        return new Vector2Int (Mathf.RoundToInt(playerTrans.position.x * 2 + 1), Mathf.RoundToInt(playerTrans.position.z * 2 + 1));
    }
}
