// Stand-in for the Unity engine (UnityEngine.UI, .Events, .EventSystems): UI state only, nothing drawn; not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke()
        {
            foreach (var call in listeners.ToArray()) call();
        }

        // For Instantiate: a copy whose listeners may be pointed at the clone's components.
        internal UnityEvent CloneWith(Func<Delegate, Delegate> remap)
        {
            var copy = (UnityEvent)MemberwiseClone();
            copy.listeners = listeners.ConvertAll(l => (UnityAction)remap(l));
            return copy;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    public class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        string value = "";
        public string text { get => value; set => this.value = value ?? ""; }
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public Graphic targetGraphic { get; set; }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class InputField : Selectable
    {
        string value = "";
        public string text { get => value; set => this.value = value ?? ""; }
        public Graphic placeholder { get; set; }
    }

    public class Toggle : Selectable
    {
        public bool isOn { get; set; }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text { get; set; }
        }

        int selected;
        public List<OptionData> options { get; set; } = new List<OptionData>();

        // As in Unity: kept while there are no options, else clamped to the options' range.
        public int value
        {
            get => selected;
            set { if (options.Count > 0) selected = Mathf.Clamp(value, 0, options.Count - 1); }
        }

        public void ClearOptions() => options.Clear();
        /// <summary>
        /// This method is empty here, while Unity's RefreshShownValue updates the caption text and
        /// image from the selected option.
        /// </summary>
        public void RefreshShownValue() { }
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }
        public float verticalNormalizedPosition { get; set; }
    }

    public class CanvasScaler : UIBehaviour
    {
        /// <summary>
        /// Unity's CanvasScaler defaults to 800 by 600, while this stub starts at 1080 by 1920.
        /// </summary>
        public Vector2 referenceResolution { get; set; } = new Vector2(1080, 1920);
    }
}
