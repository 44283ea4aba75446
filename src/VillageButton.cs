/*
 * Reports pointer hover on a village building by queueing an event tagged with this object's name.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class VillageButton : MonoBehaviour, IPointerEnterHandler {

  public void OnPointerEnter(PointerEventData eventData) {
    GameEventManagerIc.EnqueueEvent("VillageBuildingMouseEnter", 0, gameObject.name);
  }
}
