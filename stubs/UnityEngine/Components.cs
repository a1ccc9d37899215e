// Stand-in for the Unity engine: renderers, materials, camera, canvas, animator and audio. Nothing
// is drawn or heard; each keeps what the scripts set so that the host can show it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material(string name) => this.name = name;

        public Material(Material source) : this(source.name)
        {
            colors = new Dictionary<string, Color>(source.colors);
        }

        /// <summary>
        /// This does nothing here; in Unity it enables a shader keyword on the material.
        /// </summary>
        public void EnableKeyword(string keyword) { }

        public void SetColor(string propertyName, Color color) => colors[propertyName] = color;

        public Color GetColor(string propertyName) => colors.TryGetValue(propertyName, out Color c) ? c : Color.black;
    }

    public class Renderer : Component
    {
        private Material assigned;
        private bool ownsMaterial;

        public bool enabled = true;

        // Reading gives this renderer its own copy of the assigned material, made once.
        public Material material
        {
            get
            {
                if (!ownsMaterial && assigned != null)
                {
                    // The copy keeps its source's name here, whereas Unity adds " (Instance)" to
                    // the name of an instanced material.
                    assigned = new Material(assigned);
                    ownsMaterial = true;
                }
                return assigned;
            }
            set
            {
                assigned = value;
                ownsMaterial = false;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        private Vector3[] positions = new Vector3[0];

        public float startWidth;
        public float endWidth;

        public int positionCount
        {
            get => positions.Length;
            set => System.Array.Resize(ref positions, value);
        }

        public void SetPositions(Vector3[] newPositions) => newPositions.CopyTo(positions, 0);

        public Vector3 GetPosition(int index) => positions[index];
    }

    public class Mesh : Object { }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class Camera : Behaviour { }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
        public float planeDistance = 100;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool blocksRaycasts = true;
    }

    public class Animator : Behaviour
    {
        /// <summary>
        /// Parameters are ignored here; Unity's Animator sets them and they drive its state
        /// machine.
        /// </summary>
        public void SetTrigger(string name) { }

        public void SetBool(string name, bool value) { }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) => this.name = name;
    }

    public class AudioSource : Behaviour
    {
        // Every clip this source has played, oldest first.
        public readonly List<AudioClip> played = new List<AudioClip>();

        public AudioClip clip;
        public float volume = 1;
        public bool loop;

        public void Play() => played.Add(clip);

        public void PlayOneShot(AudioClip oneShot) => played.Add(oneShot);
    }
}
