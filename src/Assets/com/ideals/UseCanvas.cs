/*
 * Shows a popup for one song with buttons that set it as ringtone, alarm or notification tone
 * through RingTonePlugin, then opens a second UseCanvas as a message. The buttons stay disabled
 * until the song's clip has downloaded, and MainLogic.showing_popup is set so that Escape closes
 * only the popup.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;


public class UseCanvas : MonoBehaviour 
{
	public Text title_text;
	/// <summary>
	/// Null on instances used only through Popup, so Cancel leaves showing_popup alone for message
	/// popups.
	/// </summary>
	Song song;
	public Transform window;
	public UseCanvas popup;
	public Button[] buttons;

	public void Popup(string title)
	{
		title_text.text = title;
		
		gameObject.SetActive (true);
		
		StartCoroutine (BounceThread ());
	}

	public void SetSong(Song set_song)
	{
		MainLogic.instance.showing_popup = true;

		song = set_song;
		title_text.text = song.name;
		
		
		gameObject.SetActive (true);
		
		StartCoroutine (BounceThread ());
	
		if (song.clip == null)
		{
			Debug.Log("song is null");
		}
		StartCoroutine(WaitForSong());
	}
	
	IEnumerator WaitForSong()
	{
		for (int i = 0; i < buttons.Length;i++)
		{
			buttons[i].interactable=false;
		}

		while (gameObject.activeSelf && song.clip == null)
		{
			yield return null;
		}
		
		for (int i = 0; i < buttons.Length;i++)
		{
			buttons[i].interactable=true;
		}
	}


	IEnumerator BounceThread()
	{
		float amplitude = 0.4f;
		float period = 0.075f;
		float t = 0.0f;
		
		// Scale is 1 + 0.4 * sin(t / 0.075) for a quarter second: it peaks at 1.4 near t = 0.118,
		// dips slightly under 1 near the end, and is then set back to 1.
		while (t < 0.25f)
		{
			float theta = t / period;
			
			float distance = amplitude * Mathf.Sin(theta);
			
			window.localScale = new Vector3(1.0f + distance, 1.0f + distance, 1.0f + distance);
			
			yield return null;
			
			t += Time.deltaTime;
		}
		
		window.localScale = new Vector3(1.0f, 1.0f, 1.0f);
	}
	
	public void SetAsRingtone()
	{
		RingTonePlugin.Instance().SetRingTone(song.clip,".mp3",song.id);

		popup.Popup ("Ringtone set!");
	}
	
	public void SetAsAlarm()
	{
		RingTonePlugin.Instance().setDefaultAlarm(song.clip,".mp3",song.id);

		popup.Popup ("Alarm tone added!");
	}	
	
	public void SetAsNotification()
	{
		RingTonePlugin.Instance().setDefaultNotification(song.clip,".mp3",song.id);

		popup.Popup ("Notification tone set!");

	}

	public void Cancel()
	{
		if (song!=null)
		{
			MainLogic.instance.showing_popup = false;
		}

		gameObject.SetActive (false);
	}

	void Update()
	{
		if (Input.GetKeyDown (KeyCode.Escape))
		{
			Cancel();
		}
	}
}
