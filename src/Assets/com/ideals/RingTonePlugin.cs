/*
 * A lazily created singleton binds to the current Android activity and forwards ringtone, alarm,
 * notification and share requests to the Helper coroutine. Each request sets _Type and passes the
 * activity object along, so Helper.PathHelper picks the native method.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;

public enum Type
{
    Ring,Alarm,Notification,Share
}

public class RingTonePlugin
{
    private static RingTonePlugin Instance_obj;
    private AndroidJavaClass _plugin = null;
    private AndroidJavaObject _activityObject = null;
    public Type _Type;

    public static RingTonePlugin Instance()
    {
        if (Instance_obj == null)
        {
            Instance_obj = new RingTonePlugin();
            // StartFun is called on the activity once, when the singleton is first built.
            Instance_obj.PluginStart();
        }

        return Instance_obj;
           
    }



    void PluginStart()
    {
        _plugin = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        _activityObject = _plugin.GetStatic<AndroidJavaObject>("currentActivity");
        _activityObject.Call("StartFun");
    }

    public void SetRingTone(AudioClip clip, string Extension, int song_index)
    {
        _Type = Type.Ring;
        // Requires an active GameObject named RingToneHelper carrying a Helper, since
        // GameObject.Find returns null otherwise.
        Helper helper = GameObject.Find("RingToneHelper").GetComponent<Helper>();
        helper.Call_PathHelper(clip, _Type, _activityObject, Extension, song_index);
    }

    public void setDefaultAlarm(AudioClip clip, string Extension, int song_index)
    {
        _Type = Type.Alarm;
        Helper helper = GameObject.Find("RingToneHelper").GetComponent<Helper>();
        helper.Call_PathHelper(clip, _Type, _activityObject, Extension, song_index);
    }

    public void setDefaultNotification(AudioClip clip, string Extension, int song_index)
    {
        _Type = Type.Notification;
        Helper helper = GameObject.Find("RingToneHelper").GetComponent<Helper>();
        helper.Call_PathHelper(clip, _Type, _activityObject, Extension, song_index);
    }

    public void Share(AudioClip clip, string Extension, int song_index) {
      _Type = Type.Share;
      Helper helper = GameObject.Find("RingToneHelper").GetComponent<Helper>();
      helper.Call_PathHelper(clip, _Type, _activityObject, Extension, song_index);
    }
}
