/*
 * Holds one item's state as an int that mirrors the ItemsState values. Awake publishes the most
 * recently awakened instance through the static items field.
 */
using UnityEngine;


public class ItemsManager : MonoBehaviour {
	public static ItemsManager items;

	public enum ItemsState
	{
		ITEM_STATE_NORMAL = 0,
		ITEM_STATE_FLY,
		ITEM_STATE_COLLECTED,
	}

	public int type;
	int itemState;

	void Awake(){
		items = this;
	}

	public void ItemsInit(){
		ItemsSetState((int)ItemsState.ITEM_STATE_NORMAL);
	}

	public void ItemsUpdate(){
		switch (itemState) {
		case (int)ItemsState.ITEM_STATE_NORMAL:
			break;
		case (int)ItemsState.ITEM_STATE_FLY:
			break;
		case (int)ItemsState.ITEM_STATE_COLLECTED:
			break;

		default:
			break;
		}
	}

	public void ItemsSetState(int state)
	{
		// Setting the current state again returns early. Because itemState starts at 0
		// (ITEM_STATE_NORMAL), ItemsInit on a new item returns here.
		if (itemState == state) 
		{
			return;
		}
		itemState = state;
		switch (itemState) {
		case (int)ItemsState.ITEM_STATE_NORMAL:
			break;
		case (int)ItemsState.ITEM_STATE_FLY:
			break;
		case (int)ItemsState.ITEM_STATE_COLLECTED:
			break;

		default:
			break;
		}
	}
}
