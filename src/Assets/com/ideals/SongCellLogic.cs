/*
 * One list row: it shows a song's text and forwards taps to MainLogic by list index. Its use
 * action first starts a download when no clip is loaded, so the popup has something to wait for.
 */
using UnityEngine;
using UnityEngine.UI;

public class SongCellLogic : MonoBehaviour 
{
	public Text name_text;
	public Text second_text;
	public Image progress_image;
	public Image song_time_image;
	public int song_index;
	

	public void Clicked()
	{
		Debug.Log ("Clicked");


		MainLogic.instance.CellClicked (song_index);
	}

	public void UseClicked()
	{
		if (MainLogic.instance.songs[song_index].clip == null)
		{
			Clicked();
		}

		MainLogic.instance.UseClicked (song_index);
	}

	public void SetSong(Song song, int index)
	{
		song_index = index;

		name_text.text = song.name + " - " + song.artist;
		second_text.text = song.description;
	}
}
