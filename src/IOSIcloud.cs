/*
 * Serves as an iCloud save hook reached through the static _this, which each Awake sets to the
 * newest instance. CheckDataFromCloud answers its callback at once, on the calling thread, with
 * NotSupport and null data.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;

public class IOSIcloud : MonoBehaviour
{
	public static IOSIcloud _this;
	System.Action<SaveDataController.SynResult, byte[]> actionOnComplete;
	System.Action<bool> actionSynData;

	int CloudKeyValueHandle = -1;

	void Awake()
	{
		_this = this;
	}

	public void InitICloud()
	{
	}

	public void CheckDataFromCloud(System.Action<SaveDataController.SynResult, byte[]> onComplete)
	{
		onComplete(SaveDataController.SynResult.NotSupport, null);
	}

	public void SynDataToCloud(byte[] data, System.Action<bool> onComplete)
	{
		try
		{
		}
		catch (System.Exception ex)
		{
			Debug.Log("=== Exception: " + ex + " ===Message: " + ex.Message);
		}
	}
}
