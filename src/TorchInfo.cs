/*
 * Represents a torch on the grid: its strength, its cell and facing as integer vectors, and a
 * child model named Flashlight that moves between the ground and the player's hand. Awake derives
 * the cell and facing from the transform, and Start tints the model's emission by strength.
 * LoadSave places the torch from stored values, and CalcTorchDefaultIntensity returns the chain of
 * cells the torch lights, with strength falling by one per cell.
 */
using UnityEngine;

[System.Serializable]
public class TorchInfo : MonoBehaviour
{
    // 明るさ
    public int strength;

    // 位置参照用
    [HideInInspector] public Vector2Int position;
    [HideInInspector] public Vector2Int direction;

    readonly private Vector3 GROUND_POS = new Vector3(0f, 0.15f, 0f);
    readonly private Vector3 HAND_POS = new Vector3(-0.08f, 0.032f, -0.0179f);
    readonly private Vector3 MODEL_DIR = new Vector3(0f, -90f, -90f);

    private Transform modelTrans;
    private Renderer modelRend;

    /// <summary>
    /// Emission colours for strengths 2 to 5; any other strength gets black in Start.
    /// </summary>
    readonly private Color COLOR_2 = new Color(0f, 0f, 0f, 1f);
    readonly private Color COLOR_3 = new Color(0f, 0f, 0.9f, 1f);
    readonly private Color COLOR_4 = new Color(0f, 0.7f, 0f, 1f);
    readonly private Color COLOR_5 = new Color(0.7f, 0f, 0f, 1f);

    private void Awake()
    {
        position = GetTorchPosV2I(transform.position);
        direction = GetTorchDirection(transform.forward);
        // The model must be a direct child named Flashlight; OnPickUp and OnRelease move this
        // model, not the torch object itself.
        modelTrans = this.transform.Find("Flashlight");
        modelRend = modelTrans.gameObject.GetComponent<Renderer>();
    }

    private void Start()
    {
        // Reading Renderer.material gives this renderer its own material instance, so the tint
        // affects only this torch.
        modelRend.material.EnableKeyword("_EMISSION");
        Color color = strength switch
        {
            2 => COLOR_2,
            3 => COLOR_3,
            4 => COLOR_4,
            5 => COLOR_5,
            _ => Color.black,
        };
        modelRend.material.SetColor("_EmissionColor", color);
    }

    public void LoadSave(Vector2Int pos, Vector2Int dir, int str)
    {
        position = pos;
        direction = dir;
        strength = str;
        // Cell (x, y) maps to world (x, 0, y), and direction maps to forward the same way, so a
        // later recompute in CalcTorchDefaultIntensity reads the same values back.
        this.transform.position = SetTorchPositon(pos);
        this.transform.forward = SetTorchDirection(dir);
    }

    /// <summary>
    /// parentはヒエラルキー上でGameObjectの親のTransform
    /// </summary>
    /// <param name="parentTrans"></param>
    public void OnPickUp(Transform parentTrans)
    {
        modelTrans.parent = parentTrans;
        // The model keeps its current rotation here; only OnRelease resets it to MODEL_DIR.
        modelTrans.localPosition = HAND_POS;
    }
    public void OnRelease()
    {
        // The model returns under the torch object at a small height above its origin.
        modelTrans.parent = transform;
        modelTrans.localPosition = GROUND_POS;
        modelTrans.localEulerAngles = MODEL_DIR;
    }

    /// <summary>
    /// CalcTorchDefaultIntensityの時は持ち歩いていない状態なのでTorchInfoを更新しない
    /// </summary>
    /// <returns></returns>
    public SquareIntensity[] CalcTorchDefaultIntensity()
    {
        // The cell and facing are recomputed from the transform first, so the result follows
        // wherever the torch object currently is.
        position = GetTorchPosV2I(transform.position);
        direction = GetTorchDirection(transform.forward);

        SquareIntensity[] torchSIs = new SquareIntensity[strength];
        for(int i = 0; i < strength; i++)
        {
            torchSIs[i] = new SquareIntensity();
        }

        SquareIntensity torchSI = new SquareIntensity(this.position, strength);

        // Example: position (2, 3), direction (1, 0) and strength 3 give (2,3) at 3, (3,3) at 2
        // and (4,3) at 1; strength 0 gives an empty array.
        for (int i = 0; i < strength; i++)
        {
            torchSIs[i] = new SquareIntensity(torchSI.pos, torchSI.strength);
            torchSI.pos += direction;
            torchSI.strength--;
        }
        return torchSIs;
    }



    private static Vector2Int GetTorchPosV2I(Vector3 position)
    {
        return new Vector2Int(Mathf.RoundToInt(position.x), Mathf.RoundToInt(position.z));
    }
    private static Vector2Int GetTorchDirection(Vector3 forward)
    {
        // Rounding the x and z of forward gives a unit grid step for an axis-aligned facing, e.g.
        // forward (0, 0, -1) gives (0, -1).
        return new Vector2Int(Mathf.RoundToInt(forward.x), Mathf.RoundToInt(forward.z));
    }
    private static Vector3 SetTorchPositon(Vector2Int position)
    {
        return new Vector3(position.x, 0, position.y);
    }
    private static Vector3 SetTorchDirection(Vector2Int direction)
    {
        return new Vector3(direction.x, 0, direction.y);
    }
}
