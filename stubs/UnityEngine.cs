// Stand-in for the Unity engine: the members the scripts in src/ call, and Engine, the frame loop that player/ runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		static HashSet<Component> started = new HashSet<Component>();

		public static void Reset()
		{
			objects.Clear();
			coroutines.Clear();
			started.Clear();
		}

		public static void Frame()
		{
			Coroutine[] running = coroutines.ToArray();
			foreach (GameObject game_object in objects.Where(game_object => game_object.activeInHierarchy).ToArray())
			{
				foreach (Component component in game_object.components.ToArray())
				{
					// Start runs just before this component's first Update in the same pass; Unity
					// calls every pending Start before any Update of that frame.
					if (started.Add(component))
					{
						Invoke(component, "Start");
					}
					Invoke(component, "Update");
				}
			}
			foreach (Coroutine coroutine in running.Where(coroutine => coroutines.Contains(coroutine) && coroutine.Ready()))
			{
				coroutine.Step();
			}
			Input.key_down = null;
			Thread.Sleep(TimeSpan.FromSeconds(Time.deltaTime));
		}

		static void Invoke(Component component, string method_name)
		{
			MethodInfo method = component.GetType().GetMethod(method_name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method != null)
			{
				Run(() => method.Invoke(component, null));
			}
		}

		public static void Run(Action action)
		{
			try
			{
				action();
			}
			catch (Exception exception)
			{
				Debug.Log(exception.InnerException ?? exception);
			}
		}
	}

	public class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;

		internal bool Ready()
		{
			// Only a yielded WWW holds a coroutine back; any other yielded value resumes it on the
			// next frame, as null does in Unity.
			return !(routine.Current is WWW www) || www.isDone;
		}

		internal void Step()
		{
			bool more = false;
			Engine.Run(() => more = routine.MoveNext());
			if (!more)
			{
				Engine.coroutines.Remove(this);
			}
		}
	}

	public class Object
	{
		public string name;

		/// <summary>
		/// Only a GameObject can be copied here; Unity's Instantiate also takes a Component.
		/// </summary>
		public static Object Instantiate(Object original)
		{
			Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
			GameObject copy = Copy((GameObject)original, copies);
			foreach (Object made in copies.Values)
			{
				foreach (FieldInfo field in made.GetType().GetFields())
				{
					if (field.GetValue(made) is Object target && copies.ContainsKey(target))
					{
						field.SetValue(made, copies[target]);
					}
				}
			}
			return copy;
		}

		static GameObject Copy(GameObject original, Dictionary<Object, Object> copies)
		{
			GameObject copy = new GameObject(original.name);
			copy.SetActive(original.activeSelf);
			copies[original] = copy;
			copies[original.transform] = copy.transform;
			foreach (Component component in original.components.Skip(1))
			{
				Component made = (Component)component.MemberwiseClone();
				made.gameObject = copy;
				copy.components.Add(made);
				copies[component] = made;
			}
			foreach (Transform child in original.transform.children)
			{
				Copy(child.gameObject, copies).transform.SetParent(copy.transform, false);
			}
			return copy;
		}

		/// <summary>
		/// Removal is immediate here; Unity destroys at the end of the frame and also accepts
		/// components.
		/// </summary>
		public static void Destroy(Object obj)
		{
			void Forget(Transform transform)
			{
				Engine.objects.Remove(transform.gameObject);
				transform.children.ForEach(Forget);
			}
			Transform destroyed = ((GameObject)obj).transform;
			destroyed.SetParent(null, false);
			Forget(destroyed);
		}
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		public Transform transform;
		public bool activeSelf { get; private set; } = true;

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		public bool activeInHierarchy
		{
			get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			activeSelf = value;
			Engine.coroutines.RemoveAll(coroutine => !coroutine.owner.gameObject.activeInHierarchy);
		}

		public static GameObject Find(string name)
		{
			return Engine.objects.FirstOrDefault(game_object => game_object.name == name && game_object.activeInHierarchy);
		}

		public T GetComponent<T>()
		{
			return components.OfType<T>().FirstOrDefault();
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.gameObject = this;
			foreach (FieldInfo field in typeof(T).GetFields().Where(field => field.FieldType.IsArray && field.GetValue(component) == null))
			{
				field.SetValue(component, Array.CreateInstance(field.FieldType.GetElementType(), 0));
			}
			components.Add(component);
			return component;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}
	}

	public class Transform : Component
	{
		public Transform parent;
		public List<Transform> children = new List<Transform>();
		public Vector3 localScale = new Vector3(1.0f, 1.0f, 1.0f);

		public void SetParent(Transform new_parent, bool world_position_stays)
		{
			parent?.children.Remove(this);
			parent = new_parent;
			parent?.children.Add(this);
		}

		public void SetAsLastSibling()
		{
			SetParent(parent, false);
		}
	}

	public class MonoBehaviour : Component
	{
		public void StartCoroutine(IEnumerator routine)
		{
			Coroutine coroutine = new Coroutine { owner = this, routine = routine };
			Engine.coroutines.Add(coroutine);
			coroutine.Step();
		}

		public void StopAllCoroutines()
		{
			Engine.coroutines.RemoveAll(coroutine => coroutine.owner == this);
		}
	}

	public class Canvas : Component
	{
		/// <summary>
		/// Empty here; Unity recomputes the layout of every canvas.
		/// </summary>
		public static void ForceUpdateCanvases()
		{
		}
	}

	public enum AudioType
	{
		MPEG
	}

	public class AudioClip : Object
	{
		public float length;
	}

	public class AudioSource : Component
	{
		public AudioClip clip;
		public float time;
		public bool isPlaying;

		public void Play()
		{
			time = 0.0f;
			isPlaying = true;
		}

		public void Stop()
		{
			time = 0.0f;
			isPlaying = false;
		}

		void Update()
		{
			if (isPlaying)
			{
				time = Math.Min(time + Time.deltaTime, clip.length);
				isPlaying = time < clip.length;
			}
		}
	}

	public class Sprite : Object
	{
	}

	public class Font : Object
	{
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			a = 1.0f;
		}
	}

	public static class Mathf
	{
		public static int RoundToInt(float f)
		{
			return (int)Math.Round(f);
		}

		public static float Sin(float f)
		{
			return (float)Math.Sin(f);
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}

	public static class Time
	{
		/// <summary>
		/// Fixed at 1/60 s; Unity's deltaTime is the measured length of the last frame.
		/// </summary>
		public static readonly float deltaTime = 1.0f / 60.0f;
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 160; Unity reports the device's dpi.
		/// </summary>
		public static float dpi = 160.0f;
	}

	public enum KeyCode
	{
		Escape
	}

	public static class Input
	{
		public static KeyCode? key_down;

		public static bool GetKeyDown(KeyCode key)
		{
			return key_down == key;
		}
	}

	public static class Application
	{
		public static string data_path = Path.Combine(Path.GetTempPath(), "ringtones-data");

		public static string persistentDataPath
		{
			get { return Directory.CreateDirectory(data_path).FullName; }
		}

		public static void OpenURL(string url)
		{
			// Prints the address instead of opening it.
			Console.WriteLine("open " + url);
		}

		public static void Quit()
		{
			Environment.Exit(0);
		}
	}

	public class WWW
	{
		static HttpClient client = new HttpClient();
		Task task;
		public byte[] bytes = new byte[0];
		public string error;

		public WWW(string url)
		{
			task = Task.Run(() => Load(url));
		}

		async Task Load(string url)
		{
			try
			{
				if (url.StartsWith("file://"))
				{
					bytes = File.ReadAllBytes(new Uri(url).LocalPath);
					return;
				}
				using (HttpResponseMessage response = await client.GetAsync(url))
				{
					if (!response.IsSuccessStatusCode)
					{
						error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
					bytes = await response.Content.ReadAsByteArrayAsync();
				}
			}
			catch (Exception exception)
			{
				error = exception.Message;
			}
		}

		public bool isDone
		{
			get { return task.IsCompleted; }
		}

		public float progress
		{
			// Jumps from 0 to 1 on completion; Unity's progress rises as the download proceeds.
			get { return isDone ? 1.0f : 0.0f; }
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(bytes); }
		}

		public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audio_type)
		{
			AudioClip clip = new AudioClip();
			try
			{
				// Only the length, decoded with NLayer, is filled; the clip holds no samples, and
				// an unreadable file leaves the length at 0.
				clip.length = (float)new NLayer.MpegFile(new MemoryStream(bytes)).Duration.TotalSeconds;
			}
			catch (Exception)
			{
			}
			return clip;
		}

		public static string EscapeURL(string s)
		{
			return WebUtility.UrlEncode(s);
		}
	}
}

namespace UnityEngine.UI
{
	public class Text : Component
	{
		public string text;
		public Color color;
		public Font font;
	}

	public class Image : Component
	{
		public Color color;
		public Sprite sprite;
		public float fillAmount;
	}

	public struct ColorBlock
	{
		public Color highlightedColor;
		public Color pressedColor;
	}

	public class Button : Component
	{
		public ColorBlock colors;
		public bool interactable = true;
	}

	public class ScrollRect : Component
	{
		public float verticalNormalizedPosition;
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : Component
	{
		public int pixelDragThreshold;
	}
}
