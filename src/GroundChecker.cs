/*
 * Unity component whose Start and Update methods do nothing.
 */
using UnityEngine;

public class GroundChecker: MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
    }
}
