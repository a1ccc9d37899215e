// Stand-in for Unity's UI (UnityEngine.UI) and TextMeshPro (TMPro): the few widgets that the
// scripts and the host use, holding their values; nothing is drawn.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Slider : Behaviour
    {
        private float current;

        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        // As in the engine, a new value is sent to the listeners.
        public float value
        {
            get => current;
            set
            {
                if (current == value) return;
                current = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text = "";
    }
}
