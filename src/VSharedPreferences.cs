/*
 * Reads a string value by key through a static Java helper method, passing it the current Unity
 * Android activity.
 */
using UnityEngine;

public class VSharedPreferences : MonoBehaviour
{
	private AndroidJavaObject activity;
	private AndroidJavaClass clazz;

	public void init()
	{
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		activity = jc.GetStatic<AndroidJavaObject>("currentActivity");

		clazz = new AndroidJavaClass("com.nv.mylibrary.Clazz");
	}

	/// <summary>
	/// init must run first, because clazz and activity stay null until then.
	/// </summary>
	public string getPreferences(string key)
	{
		return clazz.CallStatic<string>("getVar", activity, key);
	}
}
