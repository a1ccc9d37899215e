/*
 * Traces each child enemy's line of sight through the stage. A ray is cast from the enemy and
 * followed through glass, reflected by mirrors and let through magic mirrors when the light check
 * allows, and every hit point is added to that enemy's line. Touching the object named Player
 * raises the game-over event. A pass runs at start and, after each move, once before and once
 * after the light recalculation, so the last pass judges magic mirrors with fresh intensities.
 */
using UnityEngine;
using UnityEngine.Events;

public class EnemyChecker : MonoBehaviour {
    private LightCalcurater lightCalc;
    private int enemy_count;
    private Enemy[] enemies;
    // Ray入れるやつ
    private RaycastHit hit;
    private Ray ray;

    [SerializeField]
    private UnityEvent eventOnGameOver;

    private bool ray_continue;

    // Start is called before the first frame update
    void Start() {
        // Get Enemy
        enemy_count = transform.childCount;
        enemies = new Enemy[enemy_count];
        for (int i = 0; i < enemy_count; i++) {
            // Each child needs a second child holding a LineRenderer, because the Enemy
            // constructor reads it.
            enemies[i] = new Enemy(transform.GetChild(i));
        }
        lightCalc = GameObject.Find("LightCalcurater").GetComponent<LightCalcurater>();
        CheckEnemyGaze();
    }

    // Update is called once per frame
    void Update() {
    }

    /// <summary>
    /// 移動が終わったら呼び出されるメソッド
    /// </summary>
    public void OnMoveComplete () {
        // 敵の視線を進めて再計算
        CheckEnemyGaze();
        // 光量再計算
        lightCalc.CalcLightIntensity();
        // 念のためくそー
        CheckEnemyGaze();
    }

    private void CheckEnemyGaze() {
        for (int i = 0; i < enemy_count; i++) {
            // ResetLinePos runs on the array element itself, so the enemy keeps its new list. The
            // Enemy passed to the recursion is a copy that shares that list.
            enemies[i].ResetLinePos();
            ray = new Ray(enemies[i].GetPosition(), enemies[i].GetDirection());
            CheckEnemyGazeRecursive(ray, enemies[i]);
            enemies[i].SetLine();
        }
    }

    private void CheckEnemyGazeRecursive(Ray ray, Enemy enemy) {

        // A ray into open space hits nothing; the line ends at the ray's origin.
        if (Physics.Raycast(ray, out RaycastHit hit) == false) {
            return;
        }

        Vector3 hitPoint = hit.point;
        enemy.linePositions.Add(hitPoint);

        WallInfo wall = hit.collider.gameObject.GetComponent<WallInfo>();
        // rayの長さ取得
        Vector3 ray_length = ray.origin - hitPoint;

        Debug.DrawRay(ray.origin, ray.direction * ray_length.magnitude, Color.red, 0, true);

        // WallMapが張ってあるか
        if (wall == null) {
            // playerに当たっていたら終わる
            if (hit.collider.gameObject.name == "Player") {
                eventOnGameOver.Invoke();
            }
            return;
        }
        // WallMapがある場合
        switch(wall.wallType) {
            case WallType.Normal:
                return;

            case WallType.Glass:
                // Layer 2 is Unity's Ignore Raycast layer, so the recursive cast passes through
                // this pane before the object is put on layer 0.
                hit.collider.gameObject.layer = 2;
                CheckEnemyGazeRecursive(new Ray(hitPoint, ray.direction), enemy);
                hit.collider.gameObject.layer = 0;//ignorecast.Defaultに戻す
                return;

            case WallType.Mirror:
                // 法線ベクトル取得
                Vector3 normalVec = hit.normal;
                // 反射ベクトルの計算
                Vector3 ReflectVec = (2.0f * Vector3.Dot(normalVec, -ray.direction) * normalVec) + ray.direction;

                // Reflection is d + 2(n·−d)n. With d = (1,0,0) and n = (−1,0,0), the dot is 1 and
                // the result is (−1,0,0).
                CheckEnemyGazeRecursive(new Ray(hitPoint, ReflectVec), enemy);
                return;

            case WallType.MagicMirror:
                // Rounding snaps the direction to a grid axis; (0.98, 0, 0.17) becomes (1, 0).
                Vector2Int rayDirection = new Vector2Int((int)Mathf.Round(ray.direction.x), (int)Mathf.Round(ray.direction.z));
                bool result = lightCalc.JudgeMagicMirrorPass(wall, rayDirection);
                if (result) {
                    hit.collider.gameObject.layer = 2;
                    CheckEnemyGazeRecursive(new Ray(hitPoint, ray.direction), enemy);
                    hit.collider.gameObject.layer = 0;//ignorecast.Defaultに戻す
                }
                break;
        }
    }
}
