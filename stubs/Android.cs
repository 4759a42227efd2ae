// Stand-in for Unity's bridge to Java and for the phone: each call goes by name, through reflection, to the C# classes below, named as the Java ones.
using System;
using System.IO;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		protected object target;
		protected System.Type type;

		public void Call(string method_name, params object[] args)
		{
			Call<object>(method_name, args);
		}

		public T Call<T>(string method_name, params object[] args)
		{
			return Wrap<T>(target.GetType().GetMethod(method_name).Invoke(target, args));
		}

		protected static T Wrap<T>(object value)
		{
			return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject { target = value } : (T)value;
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string class_name)
		{
			type = typeof(AndroidJavaClass).Assembly.GetType(class_name);
		}

		public T CallStatic<T>(string method_name, params object[] args)
		{
			return Wrap<T>(type.GetMethod(method_name).Invoke(null, args));
		}

		public T GetStatic<T>(string field_name)
		{
			return Wrap<T>(type.GetField(field_name).GetValue(null));
		}
	}
}

namespace android.os
{
	public static class Environment
	{
		public static string storage = Path.Combine(Path.GetTempPath(), "ringtones-phone");
		public static string MEDIA_REMOVED = "removed";

		public static string getExternalStorageState()
		{
			// Always "mounted" here; Android's getExternalStorageState reports the storage's real
			// state.
			return "mounted";
		}

		public static java.io.File getExternalStorageDirectory()
		{
			// A folder under the temp path stands in for the device's shared external storage
			// directory.
			return new java.io.File(storage);
		}
	}
}

namespace java.io
{
	public class File
	{
		string path;

		public File(string path)
		{
			this.path = path;
		}

		public string getCanonicalPath()
		{
			return Path.GetFullPath(path);
		}
	}
}

namespace com.unity3d.player
{
	public static class UnityPlayer
	{
		public static PluginActivity currentActivity = new PluginActivity();
	}

	public class PluginActivity
	{
		public string[] ringtone, alarm, notification;
		public string shared;

		public void StartFun()
		{
		}

		public void setDefaultRingtone(string path, string title)
		{
			ringtone = Holds("ringtone", path, title);
		}

		public void setDefaultAlarm(string path, string title)
		{
			alarm = Holds("alarm", path, title);
		}

		public void setDefaultNotice(string path, string title)
		{
			notification = Holds("notification tone", path, title);
		}

		public void share(string path)
		{
			shared = Holds("shared file", path, null)[0];
		}

		static string[] Holds(string kind, string path, string title)
		{
			Console.WriteLine("phone: " + kind + " " + path + " " + title);
			return new[] { path, title };
		}
	}
}
