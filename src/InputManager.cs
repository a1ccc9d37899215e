/*
 * Turns key presses into inspector-bound events and gates them with three flags. isOver halts all
 * input after a clear or game over, and isAllForbidden locks input for short spells.
 * isMoveForbidden, toggled by Space, blocks movement and turning but leaves save and load open. At
 * most one key is handled per frame, with Space checked first. Movement locks are lifted by the
 * player's move-complete event, with a timeout as a fallback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class InputManager : MonoBehaviour
{
    [SerializeField]private UnityEvent eventOnKeyDown_W;
    [SerializeField]private UnityEvent eventOnKeyDown_A;
    [SerializeField]private UnityEvent eventOnKeyDown_S;
    [SerializeField]private UnityEvent eventOnKeyDown_D;
    [SerializeField]private UnityEvent eventOnKeyDown_Z;
    [SerializeField]private UnityEvent eventOnKeyDown_X;
    [SerializeField]private UnityEvent eventOnKeyDown_Left;
    [SerializeField]private UnityEvent eventOnKeyDown_Right;
    [SerializeField]private UnityEvent eventOnKeyDown_Enter;
    [SerializeField]private UnityEvent eventOnKeyDown_Space;

    private bool isOver;
    private bool isAllForbidden;
    private bool isMoveForbidden;

    // Start is called before the first frame update
    void Start()
    {
        // The lock set by movement keys is normally cleared through this listener when the player
        // finishes moving.
        GameObject.Find("Player").GetComponent<PlayerController>().eventOnMoveComplete.AddListener(OnMoveComplete);
    }

    // Update is called once per frame
    void Update()
    {
        if (isOver) {
            return;
        }

        if (isAllForbidden) {
            return;
        }
        if (Input.GetKeyDown(KeyCode.Space)) {
            eventOnKeyDown_Space.Invoke();
            // Each Space press flips the move block, so the first press blocks movement and the
            // next restores it.
            isMoveForbidden = !isMoveForbidden;
            ForbidInputOnSpace(0.3f);
            return;
        }
        if (Input.GetKeyDown(KeyCode.Z)) {
            Debug.Log("save");
            eventOnKeyDown_Z.Invoke();
            return;
        }
        if (Input.GetKeyDown(KeyCode.X)) {
            Debug.Log("load");
            eventOnKeyDown_X.Invoke();
            return;
        }

        if (isMoveForbidden) {
            return;
        }

        if (Input.GetKeyDown(KeyCode.W)) {
            eventOnKeyDown_W.Invoke();
            ForbidInput(0.3f);
            return;
        }
        if (Input.GetKeyDown(KeyCode.A)) {
            eventOnKeyDown_A.Invoke();
            ForbidInput(0.3f);
            return;
        }
        if (Input.GetKeyDown(KeyCode.S)) {
            eventOnKeyDown_S.Invoke();
            ForbidInput(0.3f);
            return;
        }
        if (Input.GetKeyDown(KeyCode.D)) {
            eventOnKeyDown_D.Invoke();
            ForbidInput(0.3f);
            return;
        }
        if (Input.GetKeyDown(KeyCode.LeftArrow)) {
            eventOnKeyDown_Left.Invoke();
            ForbidInput(0.5f);
            return;
        }
        if (Input.GetKeyDown(KeyCode.RightArrow)) {
            eventOnKeyDown_Right.Invoke();
            ForbidInput(0.5f);
            return;
        }
        if (Input.GetKeyDown(KeyCode.Return)) {
            eventOnKeyDown_Enter.Invoke();
            return;
        }
    }

    private void ForbidInput(float duration) {
        StartCoroutine(ForbidInputCoroutine());
    }

    /// <summary>
    /// The lock is checked every 0.5 s. If OnMoveComplete has not cleared it, it is lifted after
    /// the fifth wait, about 2.5 s.
    /// </summary>
    private IEnumerator ForbidInputCoroutine() {
        isAllForbidden = true;
        int counter = 0;
        while (isAllForbidden) {
            yield return new WaitForSeconds(0.5f);
            counter++;
            if (counter > 4) {
                isAllForbidden = false;
                yield break;
            }

        }
        yield break;

    }

    public void OnMoveComplete() {
        isAllForbidden = false;
    }

    private void ForbidInputOnSpace(float duration) {
        StartCoroutine(SpaceCoroutine(duration));
    }

    /// <summary>
    /// Unlike the movement lock, the Space lock always lasts the full given time, 0.3 s here.
    /// </summary>
    private IEnumerator SpaceCoroutine (float duration) {
        isAllForbidden = true;
        yield return new WaitForSeconds(duration);
        isAllForbidden = false;
        yield break;
    }

    public void OnStageClear() {
        isOver = true;
    }

    public void OnGameOver() {
        isOver = true;
    }

    public void OnRetry() {
        StartCoroutine(OnRetryCoroutine());
    }

    /// <summary>
    /// Input stays off for 2 s after a retry, and then all three flags are cleared.
    /// </summary>
    private IEnumerator OnRetryCoroutine() {
        yield return new WaitForSeconds(2f);
        isOver = false;
        isAllForbidden = false;
        isMoveForbidden = false;
        yield break;
    }
}
