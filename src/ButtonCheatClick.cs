using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Click handler with an empty body; clicks on it have no effect.
/// </summary>
public class ButtonCheatClick : MonoBehaviour, IPointerClickHandler
{
	public void OnPointerClick(PointerEventData eventData)
	{
	}
}
