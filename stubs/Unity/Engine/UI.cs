// Stand-in for Unity's UI package (UGUI), its events and its event system: the widgets keep their state and
// raise their events as Unity does; pointer events reach them through the host's input. No rendering.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
        internal UnityEvent Copy()
        {
            var e = (UnityEvent)Activator.CreateInstance(GetType());
            e.listeners = new List<UnityAction>(listeners);
            return e;
        }
    }

    public class UnityEvent<T0>
    {
        List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke(T0 arg) { foreach (var l in listeners.ToArray()) l(arg); }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is ignored here; Unity's BaseEventData keeps it and exposes it
        /// through its properties.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
        public InputButton button;
        public Vector2 position;
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }

    public class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite;
        public Type type;
        public float fillAmount = 1f;
        public float alphaHitTestMinimumThreshold;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        /// <summary>
        /// Only the widget's own flag and active state count here; in Unity a parent CanvasGroup
        /// with interactable off also blocks the widget.
        /// </summary>
        protected bool Usable => interactable && isActiveAndEnabled;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && Usable) onClick.Invoke();
        }

        internal override void AfterClone(Dictionary<Object, Object> map)
        {
            onClick = (ButtonClickedEvent)onClick.Copy();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool on = true;

        public bool isOn
        {
            get => on;
            set { if (on == value) return; on = value; onValueChanged.Invoke(value); }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && Usable) isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        /// <summary>
        /// Plain fields here: changing minValue or maxValue does not re-clamp value and raises
        /// nothing, whereas Unity's Slider re-applies the current value when a bound changes.
        /// </summary>
        public float minValue = 0f, maxValue = 1f;
        float current;
        public float value
        {
            get => current;
            set { float v = Mathf.Clamp(value, minValue, maxValue); if (v == current) return; current = v; onValueChanged.Invoke(v); }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }
        public RectTransform content;
        public RectTransform viewport;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();

        RectTransform View => viewport != null ? viewport : transform as RectTransform;

        /// <summary>0 with the content's left edge at the view's left edge, 1 with its right edge at the view's right.</summary>
        public float horizontalNormalizedPosition
        {
            get
            {
                float hidden = content.rect.width - View.rect.width;
                if (hidden <= 0) return 0;
                return (View.rect.xMin - ContentMinX) / hidden;
            }
            set
            {
                float hidden = content.rect.width - View.rect.width;
                float target = View.rect.xMin - hidden * value;
                var p = content.localPosition;
                float move = target - ContentMinX;
                if (move == 0) return;
                content.localPosition = new Vector3(p.x + move, p.y, p.z);
                // Raised at once from the setter here, with y always 0; Unity's ScrollRect raises
                // onValueChanged from its LateUpdate, carrying both axes' normalized position.
                onValueChanged.Invoke(new Vector2(horizontalNormalizedPosition, 0));
            }
        }

        /// <summary>1 at the top; kept as set (the info pages only scroll back to the top).</summary>
        public float verticalNormalizedPosition { get; set; } = 1;

        // The content's left edge in the view's space (the content is a child of the view).
        float ContentMinX => content.localPosition.x + content.rect.xMin;

        // As the engine's ScrollRect does in LateUpdate: a change of the content's width raises onValueChanged too.
        float lastContentWidth;
        void LateUpdate()
        {
            if (content == null || content.rect.width == lastContentWidth) return;
            lastContentWidth = content.rect.width;
            onValueChanged.Invoke(new Vector2(horizontalNormalizedPosition, 0));
        }
    }

    public class RectOffset
    {
        public int left, right, top, bottom;
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding = new RectOffset();
        internal abstract void Layout();
    }

    /// <summary>Lays its active children out from left to right and, as the scene's size fitter did, fits its width to them.</summary>
    public class HorizontalLayoutGroup : LayoutGroup
    {
        public float spacing;

        internal override void Layout()
        {
            var self = (RectTransform)transform;
            float x = padding.left;
            var shown = self.children.Where(c => c.gameObject.activeSelf).OfType<RectTransform>().ToList();
            foreach (var c in shown) x += c.rect.width + spacing;
            if (shown.Count > 0) x -= spacing;
            self.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, x + padding.right);
            float left = self.rect.xMin + padding.left;
            foreach (var c in shown)
            {
                var p = c.localPosition;
                // Only x is placed; the group's top and bottom padding, child alignment and child
                // sizing, which Unity's HorizontalLayoutGroup applies, are not used.
                c.localPosition = new Vector3(left + c.rect.width * c.pivot.x, p.y, p.z);
                left += c.rect.width + spacing;
            }
        }

        void LateUpdate() => Layout();
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }
        public Constraint constraint;
        public int constraintCount = 2;
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing;
        /// <summary>
        /// Empty body: children are never placed in cells, unlike Unity's GridLayoutGroup, which
        /// arranges them by cellSize, spacing and constraint.
        /// </summary>
        internal override void Layout() { }
    }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// Only a LayoutGroup on the root itself is laid out here; Unity rebuilds the layout of the
        /// whole subtree under the root.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) => layoutRoot.GetComponent<LayoutGroup>()?.Layout();
        internal static void RebuildAll() { foreach (var g in StandIn.Runtime.FindAll<LayoutGroup>().ToList()) g.Layout(); }
    }

    /// <summary>
    /// Only holds its settings: the canvas is never scaled here, unlike Unity's CanvasScaler.
    /// </summary>
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }
        public ScaleMode uiScaleMode;
        public Vector2 referenceResolution = new Vector2(800, 600);
        public ScreenMatchMode screenMatchMode;
        public float matchWidthOrHeight;
    }
}
