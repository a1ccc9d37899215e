/*
 * Defines a component whose Start and Update bodies are empty, so it runs no code.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class RenderingMirror : MonoBehaviour
{
    void Start()
    {
    }
    void Update()
    {
    }
}
