/*
 * Fetches a song list from the server, parses it into Song objects and shows it 100 cells per
 * page, switching between the main menu and the list panel. Tapping a cell downloads that song's
 * MP3 once, caches the clip and a disk copy, and plays it while PlayThread fills the cell's time
 * bar. to_play_index is the shared playback state: -1 means nothing is selected, and each
 * coroutine checks it to see whether it is still current.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;



public class MainLogic : MonoBehaviour 
{
	public EventSystem event_system;
	public Canvas main_canvas;
	public GameObject song_list_canvas_gameobject;
	public GameObject main_menu_gameobject;
	public Transform table_transform;
	public GameObject cell_prefab;
	/// <summary>
	/// Set in Start; cells and UseCanvas reach this object only through it.
	/// </summary>
	public static MainLogic instance;
	public GameObject previous_100_ringtones_button;
	public Transform next_100_ringtones_button;
	public UseCanvas use_canvas;
	public string base_url = "http://203.0.113.10/";
	public ScrollRect scroll_rect;
	public string app_id="13";
	public bool showing_popup;
	public string more_apps_url="http://www.amazon.com/s/ref=bl_sr_mobile-apps?_encoding=UTF8&field-brandtextbin=Example%20Free%20Ringtones&node=2350149011";

	int menu_state = 0;

	/// <summary>
	/// Index of the song chosen for playback, or -1 when none is chosen.
	/// </summary>
	public int to_play_index = -1;
	public List<Song> songs = new List<Song>();
	List<GameObject> song_gameobjects = new List<GameObject> ();
	public int current_page;

	void Start () 
	{
		// Scales the drag threshold with screen density: at 300 dpi, 300 / 100 * 8 = 24 pixels
		// must be dragged before a touch becomes a scroll.
		event_system.pixelDragThreshold = Mathf.RoundToInt( Screen.dpi / 100.0f * 8.0f);
		instance = this;

		StartCoroutine (GrabData ());
	}

	public void BackOnePage()
	{
		// Stops running downloads and PlayThread so none keeps writing to a cell that PopulateList
		// is about to destroy.
		StopAllCoroutines ();
		current_page--;
		PopulateList ();
	}

	public void ForwardOnePage()
	{
		StopAllCoroutines ();
		current_page++;
		PopulateList ();
		Canvas.ForceUpdateCanvases ();
		scroll_rect.verticalNormalizedPosition = 1.0f;
		Canvas.ForceUpdateCanvases ();
	}

	void Update () 
	{
		if (showing_popup == false)
		{
			if (Input.GetKeyDown (KeyCode.Escape))
			{
				if (menu_state == 1)
				{
					BackToMainMenu ();
				}
				else
				{
					Application.Quit ();
				}
			}
		}
	}

	public void RingTonesClicked()
	{
		menu_state = 1;
		main_menu_gameobject.SetActive (false);
		song_list_canvas_gameobject.SetActive (true);
	}

	public void BackToMainMenu()
	{
		menu_state = 0;
		main_menu_gameobject.SetActive (true);
		song_list_canvas_gameobject.SetActive (false);
	}

	public void MoreAppsClicked()
	{
		Application.OpenURL (more_apps_url);
	}

	public void MoreRingTonesClicked()
	{
		Application.OpenURL ("http://www.ringtones.example");
	}

	public void PopulateList()
	{
		Debug.Log ("populate page " + current_page);


	    for (int i = 0; i < song_gameobjects.Count; i++)
		{
			Destroy(song_gameobjects[i]);
		}
		song_gameobjects.Clear ();


		// Page p covers indices p*100 to p*100+99; e.g. page 2 with 250 songs gives start 200 and
		// end 300, which is clamped to 250 below.
		int start = 0 + (current_page * 100);
		int end = 100 + (current_page * 100);

		if (start > songs.Count)
		{
				Debug.Log ("ERROR START GREATER THAN SONG COUNT");
		}

		if (end > songs.Count)
		{
			end = songs.Count;
		}

		if (current_page > 0)
		{
			previous_100_ringtones_button.SetActive (true);
		}
		else
		{
			previous_100_ringtones_button.SetActive(false);
		}

		for (int i = start; i < end; i++)
		{
			GameObject songGameObject = GameObject.Instantiate(cell_prefab) as GameObject;
			songGameObject.transform.SetParent(table_transform,false);

			songGameObject.GetComponent<SongCellLogic>().SetSong(songs[i],i);
			songGameObject.SetActive(true);

			songs[i].cell = songGameObject.GetComponent<SongCellLogic>();

			song_gameobjects.Add(songGameObject);
		}


		// Next shows only when songs remain past this page; in the example above 250 > 250 is
		// false, so it hides. Making it the last sibling keeps it below the new cells.
		if (songs.Count > end)
		{
			next_100_ringtones_button.gameObject.SetActive(true);
			next_100_ringtones_button.SetAsLastSibling();
		}
		else
		{
			next_100_ringtones_button.gameObject.SetActive(false);
		}
	}	

	IEnumerator GrabData () 
	{
		string url = base_url + ("ringtones.php?app="+app_id);


		WWW www = new WWW (url);
		yield return www;
		
		string json = www.text;
		JsonConvertAndParse (json);

		PopulateList ();
	}

	public void CellClicked(int song_index)
	{
		// Tapping the selected song again stops it and clears its bars; setting -1 also ends its
		// PlayThread loop.
		if (to_play_index == song_index)
		{
			GetComponent<AudioSource>().Stop ();
			songs [to_play_index].cell.progress_image.fillAmount = 0.0f;
			songs [to_play_index].cell.song_time_image.fillAmount = 0.0f;
			to_play_index = -1;
		}
		else
		{
			// Choosing another song only moves the selection: the older PlayThread sees the change
			// and exits, and the audio source switches once this download finishes.
			to_play_index = song_index;

			Debug.Log ("cell clicked " + song_index + " " + songs [song_index].url);
			StartCoroutine (DownloadMP3 (songs [song_index].url,song_index));
		}
	}

	public void UseClicked(int song_index)
	{
		use_canvas.SetSong (songs[song_index]);
	}

	IEnumerator PlayThread(int song_index)
	{
		bool playing = true;


		while (playing && to_play_index == song_index)
		{
			yield return null;

			// Fill is elapsed time over clip length, e.g. 15 s into a 30 s clip gives 0.5.
			songs[song_index].cell.song_time_image.fillAmount = GetComponent<AudioSource>().time / GetComponent<AudioSource>().clip.length;

			if (!GetComponent<AudioSource>().isPlaying)
			{
				playing = false;

				if (to_play_index==song_index)
				{
					to_play_index = -1;
				}
			}
		}

		songs[song_index].cell.progress_image.fillAmount = 0.0f;
		songs[song_index].cell.song_time_image.fillAmount = 0.0f;
	}

	IEnumerator DownloadMP3(string url, int song_index)
	{
		if (songs[song_index].clip == null)
		{

				Debug.Log("download mp4 " + url);

				string escaped_url = base_url + "media/" + WWW.EscapeURL(url);

				// EscapeURL encodes spaces as '+', so they are turned into %20 for the path part
				// of the URL.
				escaped_url = escaped_url.Replace("+", "%20");

				Debug.Log(escaped_url);

				WWW www = new WWW(escaped_url);

				while (!www.isDone)
				{
					songs[song_index].cell.progress_image.fillAmount = www.progress;

					yield return null;
				}

				if (www.error != null)
				{
					Debug.Log (www.error);
					yield break;
				}

				songs[song_index].clip = www.GetAudioClip(false, true, AudioType.MPEG);

				songs[song_index].clip.name = songs[song_index].name;


			// The copy is named by list index; Helper.PathHelper reads it back under Song.id,
			// which is set from the same position in JsonConvertAndParse.
			System.IO.File.WriteAllBytes(Application.persistentDataPath + "/" + song_index + ".mp3", www.bytes);

				Debug.Log("SaveMP3: " + Application.persistentDataPath + "/" + song_index + ".mp3");

		}

		songs[song_index].cell.progress_image.fillAmount = 1.0f;

		// If another song was chosen during the download, the clip stays cached but is not played
		// and the bar is cleared.
		if (to_play_index == song_index)
		{
			GetComponent<AudioSource>().clip = songs[song_index].clip;
			GetComponent<AudioSource>().Play();

			StartCoroutine(PlayThread(song_index));
		}
		else
		{
			songs[song_index].cell.progress_image.fillAmount = 0.0f;
		}
	}

	void JsonConvertAndParse(string in_data)
	{
		// Wraps the top-level array under a "data" key, because the result is read below as a
		// dictionary.
		string json_string = (in_data.Replace("[","{\"data\":[")).Replace("]","]}");
		

		IDictionary decoded = AA_MiniJSON.Json.Deserialize( json_string) as IDictionary;
		
		IList data_list = decoded["data"] as IList;
		
		for (int i = 0; i < data_list.Count; i++)
		{
			IDictionary song_dict = data_list[i] as IDictionary;
			
			
			// Each entry's "data" list is read by position: name, artist, description, tags, url.
			IList temp_data_list = (IList)(song_dict["data"]);
				
			Song song = new Song();
				
				song.name = (string)temp_data_list[0];
				song.artist = (string)temp_data_list[1];
				song.description = (string)temp_data_list[2];
				song.tags = (string)temp_data_list[3];
				song.url = (string)temp_data_list[4];
				song.id=i;
				
				songs.Add(song);
		
		
		}

		Debug.Log ("songs " + data_list.Count);
	}
}
