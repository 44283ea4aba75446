// Stand-in for UnityEngine.EventSystems: the pointer handler interfaces the game implements and their event data; the console delivers the events.
namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }

	// Nothing in the game reads the event's fields.
	public class PointerEventData { }
}
