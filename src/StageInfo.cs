/*
 * Holds a stage's id and grid size and derives two points from the size at Start; GetThisStage and
 * GetNextStage format scene names such as Stage03.
 */
using UnityEngine;

public class StageInfo : MonoBehaviour
{
    // stage number
    public int id;
    // size of stage
    public Vector2Int size;

    // spot light source position
    [HideInInspector] public Vector3 center;
    [HideInInspector] public Vector3 overLook;


    void Start()
    {
        // For size (6, 4), center is (3, 0, 2) and overLook is (3, 10, 1).
        center = new Vector3(size.x / 2.0f, 0, size.y / 2.0f);
        overLook = new Vector3(size.x / 2.0f, 10, (size.y / 2.0f) - 1);
    }

    public string GetThisStage()
    {
        return "Stage" + this.id.ToString("00");
    }
    public string GetNextStage()
    {
        return "Stage" + (this.id + 1).ToString("00");
    }
}
