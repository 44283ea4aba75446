/*
 * Receives pointer enter and exit events for its UI object; both handlers take no action.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MapAnimations : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{

	public void OnPointerEnter (PointerEventData eventData)
	{
	}

	public void OnPointerExit (PointerEventData eventData)
	{
	}
}
