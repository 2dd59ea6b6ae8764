// Stand-in for Unity's UnityEngine.EventSystems: the pointer handler interfaces the host's click calls, the pointer
// event they get, and UIBehaviour, the base of the UI components.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public enum InputButton
        {
            Left,
            Right,
            Middle
        }

        /// <summary>Screen position in pixels, origin bottom-left.</summary>
        public Vector2 position { get; set; }

        public InputButton button { get; set; }
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
    }
}
