/*
 * Moves a player piece across a unit grid and lets it carry torches. Key handlers check for a wall
 * with a one-unit raycast, then start coroutines that slide the transform one cell or turn it a
 * quarter turn in small timed steps. After each slide the integer cell in posV2I is refreshed and
 * the stage-clear event fires when it equals the goal; slides and turns both invoke
 * eventOnMoveComplete. Torch pickup and swapping go through TorchManager, and OnSave, OnLoad and
 * OnRetry reset the transform from stored tuples. Start must run before any handler, since it
 * fills the cached references.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class PlayerController : MonoBehaviour
{
    // initial transform
    (Vector3 pos, Vector3 rot) init;

    // save point transform
    (Vector3 pos, Vector3 rot) save;

    // goal position
    Vector2Int goalPos;
    // current position
    public Vector2Int posV2I;

    public UnityEvent eventOnMoveComplete; // move and then update lighting
    /// <summary>
    /// Invoked from UpdatePosV2I every time the rounded cell equals goalPos, so reaching the goal
    /// by moving, loading or retrying all fire it.
    /// </summary>
    [SerializeField] UnityEvent eventOnStageClear;
    RaycastHit hit;

    // waiting time 10ms
    WaitForSeconds wait10ms;

    // animator
    Animator animator;

    // empty transform which is the child of wrist
    GameObject playerHand;
    Transform playerHandTransform;

    // TorchManager
    TorchManager TorchMng;
    /// <summary>
    /// Null while the hand is empty; within this class only OnEnterKeyDown, OnLoad and
    /// OnRetryCoroutine change it.
    /// </summary>
    public TorchInfo takingTorch;

    private Vector3 lightPos = new Vector3(-0.08f, 0.032f, -0.0179f);

    void Start()
    {
        animator = GetComponent<Animator>();
        // The hand bone is looked up by name, and its Transform becomes the parent of a picked-up
        // torch's model in TorchInfo.OnPickUp.
        playerHand = GameObject.Find("Character1_RightHand");
        playerHandTransform = playerHand.transform;

        init = (transform.position, transform.eulerAngles);
        Vector3 goal = GameObject.Find("Goal").transform.position;
        // The goal is rounded the same way as UpdatePosV2I, e.g. a goal at (3.02, 0, 4.49) gives
        // cell (3, 4), so the two compare directly.
        goalPos = new Vector2Int(Mathf.RoundToInt(goal.x), Mathf.RoundToInt(goal.z));
        TorchMng = GameObject.Find("TorchParent").GetComponent<TorchManager>();

        // One wait object is reused by every step of Move and Turn instead of allocating one per
        // yield.
        wait10ms = new WaitForSeconds(0.01f);
    }

    /// <summary>
    /// キー入力(W)で前方に移動
    /// 壁に向かっている場合は無視する
    /// </summary>
    public void OnWKeyDown()
    {
        // The ray is one unit long, matching the one-cell step of Move, so any collider within
        // that distance in the facing direction cancels the move.
        if (Physics.Raycast(transform.position, transform.forward, 1f) == false)
        {
            StartCoroutine(Move(0));
        }
    }
    /// <summary>
    /// キー入力(A)で左に移動
    /// 壁に向かっている場合は無視する
    /// </summary>
    public void OnAKeyDown()
    {
        if (Physics.Raycast(transform.position, -transform.right, 1f) == false)
        {
            StartCoroutine(Move(1));
        }
    }
    /// <summary>
    /// キー入力(S)で後方に移動
    /// 壁に向かっている場合は無視する
    /// </summary>
    public void OnSKeyDown()
    {
        if (Physics.Raycast(transform.position, -transform.forward, 1f) == false)
        {
            StartCoroutine(Move(2));
        }
    }
    /// <summary>
    /// キー入力(D)で右に移動
    /// 壁に向かっている場合は無視する
    /// </summary>
    public void OnDKeyDown()
    {
        if (Physics.Raycast(transform.position, transform.right, 1f) == false)
        {
            StartCoroutine(Move(3));
        }
    }
    public void OnZKeyDown()
    {
        
    }
    public void OnXKeyDown()
    {
        
    }
    /// <summary>
    /// キー入力(→)で右に回転
    /// </summary>
    public void OnRightArrowKeyDown()
    {
        // 3 degrees per step over Turn's 30 steps gives a 90 degree turn.
        StartCoroutine(Turn(new Vector3(0, 3, 0)));
    }
    /// <summary>
    /// キー入力(←)で左に回転
    /// </summary>
    public void OnLeftArrowKeyDown()
    {
        StartCoroutine(Turn(new Vector3(0, -3, 0)));
    }

    public void OnEnterKeyDown()
    {
        Debug.Log("enter");
        if(takingTorch == null)
        {
            // TorchPickUp returns the first torch whose stored cell equals posV2I, or null, in
            // which case nothing else happens.
            takingTorch = TorchMng.TorchPickUp(posV2I);
            if(takingTorch != null)
            {
                // Parenting to the player makes the torch object follow the player; OnPickUp then
                // moves only its model into the hand.
                takingTorch.gameObject.transform.parent = this.transform;
                takingTorch.OnPickUp(playerHandTransform);
                animator.SetTrigger("isTakeLight");
            }
        } else
        {
            //持ち替える場合
            takingTorch.gameObject.transform.parent = TorchMng.gameObject.transform;
            // The held torch goes back under TorchManager with its model on the ground before a
            // torch to swap with is looked for.
            takingTorch.OnRelease();

            // TorchDropOff looks for a different torch whose stored position equals the held
            // torch's; if none is found, takingTorch becomes null and the hand stays empty.
            takingTorch = TorchMng.TorchDropOff(takingTorch);
            if(takingTorch != null)
            {
                takingTorch.gameObject.transform.parent = this.transform;
                takingTorch.OnPickUp(playerHandTransform);
                animator.SetTrigger("isTakeLight");
            }
        }
    }

    /// <summary>
    /// ToInt()などが使えないためfloatを四捨五入してVector2Intを生成後格納
    /// </summary>
    private void UpdatePosV2I()
    {
        // Rounding turns a transform that ends at, say, (2.9999, y, 5.0001) after 20 float steps
        // into cell (3, 5).
        posV2I = new Vector2Int(Mathf.RoundToInt(transform.position.x), Mathf.RoundToInt(transform.position.z));
        if(posV2I == goalPos)
        {
            eventOnStageClear.Invoke();
        }
    }

    public void OnSave()
    {
        // Only the player's transform is stored; torch states live in TorchManager's own save
        // array.
        save = (transform.position, transform.eulerAngles);
    }
    /// <summary>
    /// The held torch is released and the hand emptied; posV2I follows the loaded position.
    /// </summary>
    public void OnLoad()
    {
        if (takingTorch != null)
        {
            takingTorch.gameObject.transform.parent = TorchMng.gameObject.transform;
            takingTorch.OnRelease();
            takingTorch = null;
        }
        // If OnSave has never run, save still holds zero vectors, so the player is placed at the
        // origin with zero rotation.
        transform.position = save.pos;
        transform.eulerAngles = save.rot;
        UpdatePosV2I();
    }

    public void OnRetry()
    {
        StartCoroutine(OnRetryCoroutine());
    }
    private IEnumerator OnRetryCoroutine()
    {
        if (takingTorch != null)
        {
            takingTorch.gameObject.transform.parent = TorchMng.gameObject.transform;
            takingTorch.OnRelease();
            takingTorch = null;
        }
        // The position resets half a second after the torch is released;
        // TorchManager.ReloadTorchInfos waits the same 0.5 s before resetting torches.
        yield return new WaitForSeconds(0.5f);
        transform.position = init.pos;
        transform.eulerAngles = init.rot;
        UpdatePosV2I();
    }

    /// <summary>
    /// direction is 0w 1a 2s 3d
    /// </summary>
    /// <param name="direction"></param>
    /// <returns></returns>
    private IEnumerator Move(int direction)
    {
        animator.SetBool("isWalking", true);
        // 20 steps of 0.05 make one unit, and Translate works in local space, so the step follows
        // the player's facing; with 10 ms waits it lasts at least 0.2 s.
        for (int i = 0; i < 20; i++)
        {
            switch (direction)
            {
                case 0:
                    transform.Translate(0, 0, 0.05f);
                    break;
                case 1:
                    transform.Translate(-0.05f, 0, 0);
                    break;
                case 2:
                    transform.Translate(0, 0, -0.05f);
                    break;
                case 3:
                    transform.Translate(0.05f, 0, 0);
                    break;
            }
            yield return wait10ms;
        }
        // The cell is updated before the event, so listeners see the new posV2I.
        UpdatePosV2I();
        eventOnMoveComplete.Invoke();
        yield return wait10ms;
        animator.SetBool("isWalking", false);

    }

    private IEnumerator Turn(Vector3 unit)
    {
        animator.SetBool("isRotate", true);
        // 30 steps of the given unit; no cell update follows because a turn does not change the
        // position.
        for (int i = 0; i < 30; i++)
        {
            transform.Rotate(unit);
            yield return wait10ms;
        }
        eventOnMoveComplete.Invoke();
        yield return wait10ms;
        animator.SetBool("isRotate", false);
    }
}
