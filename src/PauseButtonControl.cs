/*
 * Forwards a pointer press on this object to the game manager's pause handler, if a manager
 * exists.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PauseButtonControl : MonoBehaviour, IPointerDownHandler
{
    public void OnPointerDown(PointerEventData eventData)
    {
        if (GameManager.gameManage != null)
        {
            GameManager.gameManage.OnPauseButtonClick();
        }
    }
}
