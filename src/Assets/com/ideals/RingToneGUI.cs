using UnityEngine;

/// <summary>
/// Holds a clip reference only; Start and Update do nothing.
/// </summary>
public class RingToneGUI : MonoBehaviour 
{
	public AudioClip Clip;
	
	// Use this for initialization
	void Start () 
	{	
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

}
