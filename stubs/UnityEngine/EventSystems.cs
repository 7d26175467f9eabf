// Stand-in for the Unity engine (UnityEngine.EventSystems, UnityEngine.Events): pointer events driven by the Engine driver, UnityEvent.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class BaseInput : UIBehaviour
    {
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem active;

        // Without an EventSystem object in the scene a loose one answers.
        public static EventSystem current { get { return active ?? (active = new EventSystem()); } set { active = value; } }

        // True during a Step in which the driver sent a UI event, while the pointer is inside a UI object, and while it is
        // down on the screen under an active graphic that catches raycasts (those the prefabs mark are full-screen backgrounds).
        public bool IsPointerOverGameObject(int pointerId)
        {
            return Engine.overUI || Engine.hover != null
                || Input.touchCount > 0 && Engine.behaviours.Exists(b => b is UI.Graphic g && g.raycastTarget && g.isActiveAndEnabled);
        }
    }

    public abstract class AbstractEventData
    {
    }

    public class BaseEventData : AbstractEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public abstract class UnityEventBase
    {
        internal List<UnityAction> calls = new List<UnityAction>();

        public void RemoveAllListeners() { calls.Clear(); }

        // Instantiate gives each clone its own empty listener list (listeners added by code are not serialized).
        internal UnityEventBase Copy()
        {
            UnityEventBase c = (UnityEventBase)MemberwiseClone();
            c.calls = new List<UnityAction>();
            return c;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { calls.Add(call); }

        public void Invoke()
        {
            foreach (UnityAction a in calls.ToArray()) a();
        }
    }
}
