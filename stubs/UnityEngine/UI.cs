// Stand-in for the Unity engine (not Unity's code): UnityEngine.UI and UnityEngine.Events.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [System.Serializable]
    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public bool IsActive() { return isActiveAndEnabled; }
    }

    public class Text : Graphic
    {
        /// <summary>
        /// A plain field here, so null stays null, unlike Unity's Text, whose setter turns null
        /// into an empty string.
        /// </summary>
        public string text = "";
    }

    public class Image : Graphic
    {
        public enum Type { Filled }
        public enum FillMethod { Radial360 }
        public enum Origin360 { Top }

        public Sprite sprite;
        public Type type;
        public FillMethod fillMethod = FillMethod.Radial360;
        public int fillOrigin;
        /// <summary>
        /// A plain field in this stub, so values outside 0 to 1 are kept, unlike Unity, whose
        /// fillAmount clamps to that range.
        /// </summary>
        public float fillAmount = 1f;
        public bool fillClockwise = true;
    }

    public class Button : MonoBehaviour
    {
        [System.Serializable] public class ButtonClickedEvent : UnityEvent { }
        public bool interactable = true;
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Slider : MonoBehaviour
    {
        /// <summary>
        /// No range in this stub: any value is kept, unlike Unity's Slider, which clamps value
        /// between minValue and maxValue.
        /// </summary>
        public float value;
    }
}
