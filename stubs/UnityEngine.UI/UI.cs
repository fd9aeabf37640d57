// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems): nothing is
// drawn; texts, images and colours hold what is set, and Button.onClick and UnityEvent call their
// listeners. Button.Click is the host's press of a button, as a player's tap.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    public abstract class UnityEventBase
    {
        protected readonly List<Delegate> listeners = new List<Delegate>();

        /// <summary>The listeners wired in the inspector: Instantiate copies them, pointed at the clone's objects.</summary>
        internal readonly List<Delegate> persistent = new List<Delegate>();

        public void RemoveAllListeners() { listeners.Clear(); }

        /// <summary>The host's inspector wiring of a listener (Unity's persistent listener).</summary>
        public void AddPersistentListener(Delegate call) { persistent.Add(call); }

        protected IEnumerable<T> All<T>() where T : class { return persistent.Concat(listeners).Cast<T>().ToList(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void Invoke() { foreach (var l in All<UnityAction>()) l(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
        public void Invoke(T0 a) { foreach (var l in All<UnityAction<T0>>()) l(a); }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { listeners.Remove(call); }
        public void Invoke(T0 a, T1 b) { foreach (var l in All<UnityAction<T0, T1>>()) l(a, b); }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0, T1, T2> call) { listeners.Remove(call); }
        public void Invoke(T0 a, T1 b, T2 c) { foreach (var l in All<UnityAction<T0, T1, T2>>()) l(a, b, c); }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }
    /// <summary>
    /// Carries no pointer data; Unity's PointerEventData holds the pointer's position, button and
    /// press state and is built from an EventSystem.
    /// </summary>
    public class PointerEventData : BaseEventData { }
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
    }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
        public Graphic targetGraphic { get; set; }
        /// <summary>
        /// Falls back to an Image on the same object when targetGraphic is not one, and has no
        /// setter; Unity's Selectable.image reads and writes only targetGraphic.
        /// </summary>
        public Image image { get { return targetGraphic as Image ?? GetComponent<Image>(); } }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : Events.UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        /// <summary>The host's tap on the button: as in Unity, only an active, enabled, interactable button reacts.</summary>
        public bool Click()
        {
            if (!interactable || !enabled || !gameObject.activeInHierarchy) return false;
            onClick.Invoke();
            return true;
        }
    }

    public class BaseMeshEffect : MonoBehaviour { }

    public class Shadow : BaseMeshEffect
    {
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
    }

    public class Outline : Shadow { }
}
