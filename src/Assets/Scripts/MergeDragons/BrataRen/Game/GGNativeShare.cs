/*
 * Hands a plain-text string to Android's send action by building an intent through Unity's Java
 * bridge and starting it from the running Unity activity.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BrataRen.MergeDragons
{
    public class GGNativeShare
    {
        public static void Share(string text)
        {
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), text);
            intentObject.Call<AndroidJavaObject>("setType", "text/*");

            // The intent is launched from the activity in UnityPlayer's static currentActivity
            // field, so this only works when running on Android.
            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");

            currentActivity.Call("startActivity", intentObject); 
        }
    }
}
