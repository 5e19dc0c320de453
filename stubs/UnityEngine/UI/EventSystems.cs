// Stand-in for the Unity engine (UnityEngine.EventSystems): the UI base class, the event system and the pointer events handed to handlers.
namespace UnityEngine.EventSystems
{
    /// <summary>Base of every UI component.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        /// <summary>True while the component is enabled and its object active in the hierarchy.</summary>
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    /// <summary>The scene's event system; the last one enabled is <see cref="current"/>. Pointer handlers are called directly, not routed through it.</summary>
    public class EventSystem : UIBehaviour
    {
        static EventSystem() { Engine.Resetting += () => current = null; }

        public static EventSystem current { get; set; }

        protected virtual void OnEnable() { current = this; }

        protected virtual void OnDisable()
        {
            if (current == this)
                current = null;
        }
    }

    /// <summary>The data of a pointer event, e.g. <c>new PointerEventData(EventSystem.current)</c>.</summary>
    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
    }

    public interface IEventSystemHandler { }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }
}
