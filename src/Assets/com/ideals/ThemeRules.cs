/*
 * Applies one ThemeDefinition, picked by active_theme_index, to every UI element listed in the
 * inspector arrays: colours on images and texts, sprites on backgrounds, fonts, the theme name on
 * name texts, and button highlight and pressed colours. It also copies the theme's app id into
 * MainLogic, which selects the song list requested from the server.
 */
using UnityEngine;
using UnityEngine.UI;

public class ThemeRules : MonoBehaviour 
{
	public int active_theme_index;
	public ThemeDefinition[] themes;
	public Image[] headers;
	public Text[] header_texts;
	public Image[] backgrounds;
	public Image[] buttons1;
	public Image[] buttons2;
	public Image[] song_list_buttons;
	public Text[] texts1;
	public Text[] texts2;
	public Text[] texts3;
	public Text[] texts_mainmenu;
	public Text[] name_texts;
	public Image[] use_canvas_buttons;
	public Image playing_circle_color;
	public Button[] selected_color_buttons;
	public Image[] selected_color_image;
	public Text[] fonts;
	public MainLogic main_logic;

	public void EnactTheme()
	{
		// active_theme_index must fall within themes, or this throws before anything is changed.
		ThemeDefinition active_theme = themes [active_theme_index];


		for (int i = 0; i < headers.Length; i++)
		{
			headers[i].color = active_theme.headers;
		}

		for (int i = 0; i < header_texts.Length; i++)
		{
			header_texts[i].color = active_theme.header_texts;
		}

		for (int i = 0; i < backgrounds.Length; i++)
		{
			backgrounds[i].sprite = active_theme.backgrounds;
		}

		for (int i = 0; i < buttons1.Length; i++)
		{
			buttons1[i].color = active_theme.buttons1;
		}

		for (int i = 0; i < buttons2.Length; i++)
		{
			buttons2[i].color = active_theme.buttons2;
		}

		for (int i = 0; i < song_list_buttons.Length; i++)
		{
			song_list_buttons[i].color = active_theme.song_list_buttons;
		}

		for (int i = 0; i < use_canvas_buttons.Length; i++)
		{
			use_canvas_buttons[i].color = active_theme.use_canvas_buttons;
		}

		for (int i = 0; i < texts1.Length; i++)
		{
			texts1[i].color = active_theme.texts1;
		}
		
		for (int i = 0; i < texts2.Length; i++)
		{
			texts2[i].color = active_theme.texts2;
		}
		
		for (int i = 0; i < texts3.Length; i++)
		{
			texts3[i].color = active_theme.texts3;
		}

		for (int i = 0; i < texts_mainmenu.Length; i++)
		{
			texts_mainmenu[i].color = active_theme.texts_mainmenu;
		}
		
		for (int i = 0; i < name_texts.Length; i++)
		{
			name_texts[i].text = active_theme.name;
		}
		
		for (int i = 0; i < fonts.Length; i++)
		{
			fonts[i].font = active_theme.fonts;
		}

		for (int i = 0; i < selected_color_buttons.Length; i++)
		{
			// ColorBlock is a struct, so it is copied, edited and assigned back; its fields cannot
			// be set through the colors property.
			ColorBlock cb = selected_color_buttons[i].colors;
			cb.highlightedColor = active_theme.highlight_color;
			cb.pressedColor =active_theme.selected_color;
			selected_color_buttons[i].colors = cb;

		}

		for (int i = 0; i < selected_color_image.Length; i++)
		{
			selected_color_image[i].color = active_theme.selected_color;
		}

		// GrabData builds its URL when MainLogic.Start launches it, so this changes the fetched
		// list only if EnactTheme runs before that.
		main_logic.app_id = active_theme.url_app_id;
		playing_circle_color.color = active_theme.progress_color;

	}

}
