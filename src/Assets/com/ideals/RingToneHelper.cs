/*
 * Copies a downloaded song from the app's private storage into a media folder on external storage,
 * then passes that path to a method on the Android activity chosen by the requested Type. The work
 * runs as a coroutine on this MonoBehaviour because RingTonePlugin is a plain class and cannot
 * start one itself.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Runtime.InteropServices;

public class Helper : MonoBehaviour
{
	public void Call_PathHelper(AudioClip clip, Type _Type, AndroidJavaObject _activityObject, string Extension, int song_index)
    {
        StartCoroutine(
PathHelper(clip, _Type, _activityObject, Extension,song_index));
    }


  /// <summary>
  /// Type here is the global enum from RingTonePlugin.cs, not System.Type, since a type in the
  /// enclosing namespace wins over one imported by a using directive.
  /// </summary>
  IEnumerator PathHelper(AudioClip clip, Type _Type, AndroidJavaObject _activityObject, string Extension, int song_index)
    {
        string gallaryDir = string.Empty;
        
        AndroidJavaClass jc = new AndroidJavaClass("android.os.Environment");
        string state = jc.CallStatic<string>("getExternalStorageState");
        string removedState = jc.GetStatic<string>("MEDIA_REMOVED");
        
        // When external storage reports MEDIA_REMOVED, a fixed internal path is used instead of
        // the storage directory.
        if(state.Equals(removedState)){
            gallaryDir = "/mnt/emmc";
        }else{
           AndroidJavaObject jo = jc.CallStatic<AndroidJavaObject>("getExternalStorageDirectory");
           string sdcardPath = jo.Call<string>("getCanonicalPath");
         
           gallaryDir=sdcardPath;
        }
        

        gallaryDir=gallaryDir+"/media/";  
        System.IO.Directory.CreateDirectory(gallaryDir);

        // The timestamp makes each call produce a new name, so the existence check below skips the
        // copy only when the same name was built within the same second.
        string filename = clip.name + DateTime.Now.ToString("MM-dd-yy_hh-mm-ss") + Extension;
        string filepath = System.IO.Path.Combine(gallaryDir, filename);
        Debug.Log("in save " + filepath);


        // The source is <song_index><Extension> under persistentDataPath, the file
        // MainLogic.DownloadMP3 wrote.
        string fromPath = System.IO.Path.Combine(Application.persistentDataPath, song_index + Extension);

        if (!System.IO.File.Exists(filepath))
        {
          Debug.Log("copying from " + fromPath + " to " + filepath);

          WWW www1 = new WWW("file://" + fromPath);

          yield return www1;
          Debug.Log("yield done coping..");


          System.IO.File.WriteAllBytes(filepath, www1.bytes);
          Debug.Log("file copy done");
        }
                
        if (_Type == Type.Ring)
        {
            _activityObject.Call("setDefaultRingtone", filepath, clip.name);
        }


        if (_Type == Type.Notification)
        {
            _activityObject.Call("setDefaultNotice", filepath, clip.name);
        }


        if (_Type == Type.Alarm)
        {
            _activityObject.Call("setDefaultAlarm", filepath, clip.name);
        }

        if (_Type == Type.Share)
        {
            _activityObject.Call("share", filepath);
        }
    }
}
