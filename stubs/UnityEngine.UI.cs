// Stand-in for Unity's UI (UnityEngine.UI): texts and images that hold what they would show,
// buttons with their click event, and a layout measure.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class RawImage : Graphic { }

    public class Button : MonoBehaviour
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            readonly List<Action> listeners = new List<Action>();
            public void AddListener(Action call) { listeners.Add(call); }
            public void RemoveAllListeners() { listeners.Clear(); }
            public void Invoke()
            {
                foreach (var call in listeners.ToArray()) call();
            }
        }
    }

    public static class LayoutUtility
    {
        const float CharacterWidth = 10f;

        /// <summary>
        /// There is no font here: the width (axis 0) is the length of the object's text.
        /// </summary>
        public static float GetPreferredSize(RectTransform rect, int axis)
        {
            var text = rect.GetComponent<Text>();
            return text == null ? 0f : text.text.Length * CharacterWidth;
        }
    }
}
