/*
 * Plain holder for a torch's strength, cell and direction, used by TorchManager for its start and
 * save snapshots.
 */
using UnityEngine;

public class TorchInfoSimple
{
    public int strength;
    public Vector2Int position;
    public Vector2Int direction;
    public TorchInfoSimple(Vector2Int pos, Vector2Int dir,int str)
    {
        position = pos;
        direction = dir;
        strength = str;
    }
}
