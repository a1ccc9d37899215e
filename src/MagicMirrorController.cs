using UnityEngine;

/// <summary>
/// Holds only a player reference and has no behaviour of its own.
/// </summary>
public class MagicMirrorController : MonoBehaviour
{
    public GameObject player;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
