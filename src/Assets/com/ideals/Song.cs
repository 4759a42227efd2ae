/*
 * Holds one parsed song with its downloaded clip and the cell showing it.
 */
using UnityEngine;
using UnityEngine.UI;

public class Song
{
	public int id;

	public string name;
	public string artist;
	public string tags;
	public string description;
	public string url;

	public AudioClip clip;
	public SongCellLogic cell;	
}
