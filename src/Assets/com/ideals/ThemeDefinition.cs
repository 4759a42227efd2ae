/*
 * Plain serializable data for one theme: a name, an app id string, a background sprite, a font,
 * and a color for each themed part of the scene.
 */
using UnityEngine;

[System.Serializable]
public class ThemeDefinition
{
	public string name;
	public string url_app_id;
	public Color headers;
	public Color header_texts;
	public Sprite backgrounds;
	public Color buttons1;
	public Color buttons2;
	public Color song_list_buttons;
	public Color use_canvas_buttons;
	public Color texts1;
	public Color texts2;
	public Color texts3;
	public Color texts_mainmenu;
	public Font fonts;
	public Color highlight_color;
	public Color selected_color;
	public Color progress_color;
}
