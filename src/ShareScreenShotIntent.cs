using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
public class ShareScreenShotIntent : MonoBehaviour
{
    private bool isProcessing;

    public Image buttonShare;
    public Image bgImage;
    public Image textImage;
    public Image shareImage;
    public string message;

    public void ButtonShare()
    {
        buttonShare.enabled = false;
        bgImage.enabled = false;
        textImage.enabled = false;
        shareImage.enabled = false;
        //To check is image capturing currently happening
        if (!isProcessing)
        {
            StartCoroutine(ShareScreenshot());
        }
    }
    
    public IEnumerator ShareScreenshot()
    {
        isProcessing = true;
        //To save screenshot only after frame ends
        yield return new WaitForEndOfFrame();
        Texture2D screenTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, true);
        screenTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screenTexture.Apply();
        buttonShare.enabled = true;
        bgImage.enabled = true;
        textImage.enabled = true;
        shareImage.enabled = true;
        if (!Application.isEditor)
        {
            string levelmap = string.Empty;
            if (GameManager.gameManage.gameLevel == GameDefineConst.GAME_LEVEL_SAPA)
            {
                levelmap = "Sapa";
            }
            else if (GameManager.gameManage.gameLevel == GameDefineConst.GAME_LEVEL_MEKONG)
            {
                levelmap = "Mekong";
            }
            else if (GameManager.gameManage.gameLevel == GameDefineConst.GAME_LEVEL_HALONG)
            {
                levelmap = "Hạ Long";
            }
            else if (GameManager.gameManage.gameLevel == GameDefineConst.GAME_LEVEL_HANOI)
            {
                levelmap = "Hà Nội";
            }
            else if (GameManager.gameManage.gameLevel == GameDefineConst.GAME_LEVEL_HCM)
            {
                levelmap = "Hồ Chí Minh";
            }
            Pine.Unity.FirebaseManager._this.LogEvent("SHARE", "share_click", string.Empty);
            int mapscore = GameManager.gameManage.gameLevel*3 + GameManager.gameManage.gameMode;
            string message = "I scored " + SaveDataController.instance.saveDetail.scoreLevelVer1[mapscore] + " on the " + levelmap + " Run. Can you beat my score?" + "\n" + "https://play.google.com/store/apps/details?id=com.example.game";
            //To Save Screenshot to Devices Image Gallery
#if UNITY_ANDROID
                byte[] bytes = screenTexture.EncodeToPNG();
                string destination = System.IO.Path.Combine(Application.persistentDataPath, System.DateTime.Now.ToString("yyyy-MM-dd-HHmmss") + ".png");

                File.WriteAllBytes(destination, bytes);

                AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
                AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");

                intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));

                AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
                AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + destination);

                intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
                intentObject.Call<AndroidJavaObject>("setType", "text/plain");
                intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), "" + message);
                intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), "SUBJECT");
                intentObject.Call<AndroidJavaObject>("setType", "image/jpeg");

                AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");

                currentActivity.Call("startActivity", intentObject);
#endif
        }
        Destroy(screenTexture);
        isProcessing = false;
    }
}
