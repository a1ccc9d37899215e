/*
 * Holds one enemy's position and facing, captured once at construction, along with the points of
 * its gaze line. The caller fills linePositions, and SetLine draws them on the LineRenderer in the
 * enemy's second child.
 */
using System.Collections.Generic;
using UnityEngine;

public struct Enemy {

    private Transform enemy_transform;
    private Vector3 enemy_position;
    private Vector3 enemy_direction;
    // Lineの更新
    private LineRenderer line;

    /// <summary>
    /// The struct is copied by value, but this list is a shared reference, so points added through
    /// a copy reach the original.
    /// </summary>
    public List<Vector3> linePositions;

    public Enemy (Transform trans) {
        enemy_transform = trans;
        enemy_position = enemy_transform.position;
        enemy_direction = enemy_transform.forward;

        // 親を変更してしまわないように参照
        line = trans.GetChild(1).gameObject.GetComponent<LineRenderer>();
        // サイズ変更
        line.startWidth = 0.1f;
        line.endWidth = 0.1f;

        linePositions = new List<Vector3>();
    }

    public Vector3 GetPosition() => enemy_position;

    public Vector3 GetDirection() => enemy_direction;

    // Enemyの位置から線が引かれるようにリセットする。
    public void ResetLinePos() {
        linePositions = new List<Vector3>();
        linePositions.Add(GetPosition());
    }

    public void SetLine() {
        Vector3[] tmparray = new Vector3[linePositions.Count];
        for (int i = 0; i < tmparray.Length; i++) {
            // yを少し上げる
            tmparray[i] = linePositions[i];
            // Each point is raised by 0.3 on the copy, leaving linePositions unchanged.
            tmparray[i].y += 0.3f;
        }

        line.startWidth = 0.03f;
        line.endWidth = 0.03f;

        line.positionCount = tmparray.Length;
        line.SetPositions(tmparray);
    }
}
