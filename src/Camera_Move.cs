/*
 * Keeps the camera at a fixed offset from its parent player and uses tweens to switch between that
 * close view and a top-down view at a stage-defined point. Every frame it hides renderers on the
 * chosen layers that stand between the camera and the player. Hidden renderers are tracked from
 * frame to frame so they can be shown again once they no longer block the view.
 */
using UnityEngine;
using UnityEngine.AI;
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;

public class Camera_Move : MonoBehaviour
{
    [SerializeField]
    private Vector3 cameraDif = new Vector3(0, 0.5f, -1f);
    //遮蔽物を発見するためのレイヤーの名前群
    [SerializeField]
    private List<string> coverLayerNameList_;

    private Vector3 playerPos;
    private StageInfo stage;
    private Vector3 tmpAngle;
    private bool isOverLook = false;

    private GameObject player;

    //レイヤーマスク
    private int layerMask_;
    //Rendererの配列
    public Renderer[] rendererHitsPrevs_;
    //Rendererのリスト
    public List<Renderer> rendererHitsList_ = new List<Renderer>();
    // Start is called before the first frame update
    void Start()
    {
        // The camera must be a child of the player.
        player = transform.parent.gameObject;
        playerPos = transform.parent.position;
        stage = GameObject.Find("GameManagers").GetComponent<StageInfo>();

        transform.localPosition = cameraDif;
        transform.LookAt(player.transform);
        layerMask_ = 0;

        foreach (var layerName in coverLayerNameList_)
        {
            // Each listed layer adds one bit to the mask; layers 8 and 9 give 256 | 512 = 768.
            layerMask_ |= (1 << LayerMask.NameToLayer(layerName));
        }
    }

    // Update is called once per frame
    void Update()
    {
        CheckShieldings();
    }

    // 見下ろすメソッド
    public void OnSpaceKeyDown() {
        // isOverLook is flipped only after the move is chosen, so afterwards it records the view
        // just entered.
        if (isOverLook) {
            MoveNear();
        } else {
            MoveOverLook();
        }
        isOverLook = !isOverLook;
    }

    private void MoveOverLook() {
        // The angles are saved before rotating so MoveNear can tween back to them, which means
        // MoveNear must follow a MoveOverLook. Pitch 90 points the camera straight down while yaw
        // and roll are kept.
        tmpAngle = transform.eulerAngles;
        transform.DOMove(stage.overLook, 0.3f);
        transform.DORotate(new Vector3(90, tmpAngle.y, tmpAngle.z), 0.3f);
    }

    private void MoveNear() {
        transform.DOLocalMove(cameraDif, 0.3f);
        transform.DORotate(tmpAngle, 0.3f);
    }
    //隙間を見れるようにするメソッド
    private void CheckShieldings() {
        // Casts from the camera toward where the player now stands, limited to that distance.
        Vector3 vec = player.transform.position - this.transform.position;
        Vector3 direction = vec.normalized;

        var rayHits = Physics.RaycastAll(new Ray(this.transform.position, direction), vec.magnitude, layerMask_);

        // The previous frame's hidden set is kept as an array before the list is rebuilt, so the
        // Except below can find renderers that no longer block.
        rendererHitsPrevs_ = rendererHitsList_.ToArray();
        rendererHitsList_.Clear();

        //レイの当たったオブジェクトのMeshRenderを非表示にする
        foreach (var c in rayHits)
        {
            //プレイヤーは移さない
            if (c.collider.gameObject == player)
            {
                continue;
            }
            var renderer = c.collider.gameObject.GetComponent<Renderer>();
            if (renderer != null)
            {
                rendererHitsList_.Add(renderer);
                renderer.enabled = false;
            }
        }

        //元々当たってて、今回当たってないオブジェクト(前回リストには入っていて、今回リストに入っていないオブジェクト)を再表示する。
        foreach (var renderer in rendererHitsPrevs_.Except(rendererHitsList_))
        {
            // A renderer whose object was destroyed compares equal to null in Unity and is
            // skipped.
            if (renderer != null)
            {
                renderer.enabled = true;
            }
        }
    }
}
