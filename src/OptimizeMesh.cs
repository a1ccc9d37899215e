/*
 * Runs in edit mode as well as play mode, caching this object's MeshFilter and its shared mesh on
 * start.
 */
using UnityEngine;

[ExecuteInEditMode]
public class OptimizeMesh : MonoBehaviour {
    private MeshFilter _renderer;

    private Mesh _mesh;
    [Range(0, 1), SerializeField] private float _quality = 0.5f;
    void Start() {
        // ターゲットの取得
        _renderer = GetComponent<MeshFilter>();


        _mesh = _renderer.sharedMesh;
    }
}
