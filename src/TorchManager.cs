/*
 * Owns the torches under this object and answers cell queries about them, scanning torchInfos in
 * order and returning the first match. Start takes one snapshot into save and another into init.
 * Both arrays use the same order as torchInfos, so LoadTorchInfos and the delayed retry restore
 * each torch from its own entry. The snapshots hold copied values, so later changes to the torches
 * leave them unchanged.
 */
using System.Collections;
using UnityEngine;

public class TorchManager : MonoBehaviour
{
    TorchInfo[] torchInfos;

    TorchInfoSimple[] init;

    // saved transform
    TorchInfoSimple[] save;

    void Start()
    {
        // Torches are collected once here; each TorchInfo's Awake has already set its cell and
        // direction by the time this Start reads them.
        torchInfos = gameObject.GetComponentsInChildren<TorchInfo>();

        SaveTorchInfos();

        init = new TorchInfoSimple[torchInfos.Length];
        int i = 0;
        foreach (TorchInfo torchInfo in torchInfos)
        {
            init[i] = new TorchInfoSimple(torchInfo.position, torchInfo.direction, torchInfo.strength);
            i++;
        }
    }

    /// <summary>
    /// PlayerController.OnEnterKeyDownで呼び出される
    /// 見つからなければnullを返す
    /// </summary>
    /// <param name="pos"></param>
    /// <returns></returns>
    public TorchInfo TorchPickUp(Vector2Int pos)
    {
        // If two torches share a cell, the first in child order is returned.
        foreach (TorchInfo torchInfo in torchInfos)
        {
            if (torchInfo.position == pos)
            {
                Debug.Log("pick up: " + torchInfo);
                return torchInfo;
            }
        }
        Debug.Log(string.Format("{0}にライトはありません", pos));
        return null;
    }

    /// <summary>
    /// プレイヤーがライトを持っている状態でライトの場所にいるときPlayerController.OnEnterKeyDownで実行される
    /// その場にライトがなければnull
    /// takingTorchがnullにならないのはプレイヤーがライトを持っていることが条件だから
    /// </summary>
    /// <param name="takingTorch"></param>
    /// <returns></returns>
    public TorchInfo TorchDropOff(TorchInfo takingTorch)
    {
        foreach (TorchInfo torchInfo in torchInfos)
        {
            //takingTorchに重ならなければ次へ
            if (torchInfo == takingTorch || torchInfo.position != takingTorch.position)
                continue;
            Debug.Log("その場所にライトがあるため、持ち替えます");
            return torchInfo;
            
        }
        return null;
    }

    /// <summary>
    /// takingTorch以外のライトがその場所にあるかを判定する
    /// </summary>
    /// <param name="pos"></param>
    /// <param name="takingTorch"></param>
    /// <returns></returns>
    public bool CheckTorchInCell(Vector2Int pos, TorchInfo takingTorch)
    {
        foreach (TorchInfo torchInfo in torchInfos)
        {
            // Here the given pos is compared, not the held torch's position; passing null as
            // takingTorch checks every torch.
            if (torchInfo == takingTorch)
                continue;

            if (torchInfo.position == pos)
            {
                Debug.Log("ライトあり");
                return true;
            }
        }
        return false;
    }


    // save point method

    public void SaveTorchInfos()
    {
        // A new array is built on every call, so the previous save is replaced rather than
        // updated.
        save = new TorchInfoSimple[torchInfos.Length];
        int i = 0;
        foreach(TorchInfo torchInfo in torchInfos)
        {
            save[i] = new TorchInfoSimple(torchInfo.position, torchInfo.direction, torchInfo.strength);
            i++;
        }
    }
    private void InitTorchInfos()
    {
        int i = 0;
        foreach(TorchInfo torchInfo in torchInfos)
        {
            // init[i] belongs to the torch at the same index in torchInfos.
            torchInfo.LoadSave(init[i].position, init[i].direction, init[i].strength);
            i++;
        }
    }
    public void LoadTorchInfos()
    {
        int i = 0;
        foreach(TorchInfo torchInfo in torchInfos)
        {
            torchInfo.LoadSave(save[i].position, save[i].direction, save[i].strength);
            i++;
        }
    }

    public void OnRetry()
    {
        StartCoroutine(ReloadTorchInfos());
    }
    private IEnumerator ReloadTorchInfos()
    {
        // Waits 0.5 s, as PlayerController.OnRetryCoroutine does, before resetting the torches to
        // their start state.
        yield return new WaitForSeconds(0.5f);
        InitTorchInfos();
    }
}
