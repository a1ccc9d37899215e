/*
 * Sets up a wall piece on Awake by taking its grid cell from its world position, renaming the
 * object, and choosing its material and tag from its wall type. Start hides the first child unless
 * the piece is a straight magic mirror. SetMagicMirrorMaterial later swaps between the glass and
 * mirror materials.
 */
using UnityEngine;

public class WallInfo : MonoBehaviour
{
    // 確認用
    [HideInInspector] public Vector2Int pos;

    public WallType wallType;

    [Header("斜め鏡、斜めガラスの向き　／＝Ｚ、＼＝Ｎ")]
    public Corner corner;

    [Header("ガラス・壁・鏡の順で、３種類のマテリアルをセット")]
    [SerializeField] Material[] materials;
    private Renderer wallRend;

    void Awake()
    {
        // -0.5,-0.5 = (0,0)
        //  0.5, 0.5 = (2,2)
        pos = new Vector2Int((int)(transform.position.x * 2 + 1), (int)(transform.position.z * 2 + 1));

        if (corner == Corner.None)
        {
            gameObject.name = string.Format("Wall_{0:00}_{1:00}", pos.x, pos.y);
        }
        else
        {
            gameObject.name = string.Format("Corner_{0:00}_{1:00}", pos.x, pos.y);
        }

        wallRend = gameObject.GetComponent<Renderer>();
        wallRend.material = wallType switch
        {
            WallType.Glass => materials[0],
            WallType.Normal => materials[1],
            WallType.Mirror => materials[2],
            WallType.MagicMirror => materials[2],
            _=> materials[0]
        };

        gameObject.tag = wallType switch       // 壁にそれぞれタグをつける
        {
            WallType.Glass => "GlassWall",
            WallType.Normal => "NormalWall",
            WallType.Mirror => "Mirror",
            WallType.MagicMirror => "MagicMirrorWall",
            _=> "Untagged",
        };
    }

    void Start()
    {
        // Diagonal pieces return here, so their first child is left as it is.
        if (corner != Corner.None) { return; }          // 斜めの壁は除外
        if (wallType != WallType.MagicMirror)
        {
            transform.GetChild(0).gameObject.SetActive(false);      //　マジックミラー（枠とPass用の壁がある）
        }
    }

    public void SetMagicMirrorMaterial(bool isPass)
    {
        // Passing true shows the glass material; passing false restores the mirror material.
        wallRend.material = isPass == true ? materials[0] : materials[2];
    }
}

public enum WallType
{
    Normal,
    Glass,
    Mirror,
    MagicMirror
}

// ／＝Ｚ、＼＝Ｎ
public enum Corner
{
    None,
    Ｚ,
    Ｎ
}
