// The start: builds what the Unity scene held, with the real classes from src/, runs its frames and turns typed commands into taps.
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Owns the scene it builds and, for each text command, taps one control, runs 30 frames and
/// returns the screen as text.
/// </summary>
public class Player
{
	public MainLogic main_logic;
	public ThemeRules theme_rules;
	public UseCanvas use_canvas;
	/// <summary>
	/// The Ringtones, MoreApps and MoreRingtones images, in that order; Command uses indexes 0, 1
	/// and 2.
	/// </summary>
	Image[] menu_buttons;

	public Player(string base_url, int theme_index)
	{
		// Engine's lists are static, so clearing them keeps an earlier Player's objects and
		// coroutines out of this one's frames.
		Engine.Reset();
		main_logic = new GameObject("Main").AddComponent<MainLogic>();
		main_logic.gameObject.AddComponent<AudioSource>();
		main_logic.event_system = main_logic.gameObject.AddComponent<EventSystem>();
		main_logic.base_url = base_url;
		main_logic.main_canvas = Add<Canvas>("Canvas", null);
		Transform canvas = main_logic.main_canvas.gameObject.transform;
		Image header = Add<Image>("Header", canvas);
		Text title = Add<Text>("Title", header.gameObject.transform);
		Image background = Add<Image>("Background", canvas);
		main_logic.main_menu_gameobject = Add<Transform>("MainMenu", canvas).gameObject;
		Text theme_name = Add<Text>("ThemeName", main_logic.main_menu_gameobject.transform);
		menu_buttons = Buttons(main_logic.main_menu_gameobject.transform, "Ringtones", "MoreApps", "MoreRingtones");
		main_logic.song_list_canvas_gameobject = Add<Transform>("SongList", canvas).gameObject;
		main_logic.song_list_canvas_gameobject.SetActive(false);
		main_logic.scroll_rect = Add<ScrollRect>("ScrollRect", main_logic.song_list_canvas_gameobject.transform);
		main_logic.table_transform = Add<Transform>("Table", main_logic.scroll_rect.gameObject.transform);
		// Previous and Next sit in Table beside the song cells, so Screen lists them as (Previous)
		// and (Next), while Cell skips them because they carry no SongCellLogic.
		Image[] page_buttons = Buttons(main_logic.table_transform, "Previous", "Next");
		main_logic.previous_100_ringtones_button = page_buttons[0].gameObject;
		main_logic.next_100_ringtones_button = page_buttons[1].gameObject.transform;
		main_logic.use_canvas = use_canvas = Popup("UseCanvas", canvas);
		// The message popup; its buttons stay the empty array AddComponent gave, so Screen prints
		// only its title.
		use_canvas.popup = Popup("Popup", canvas);
		Image[] use_buttons = Buttons(use_canvas.window, "Ringtone", "Alarm", "Notification");
		use_canvas.buttons = use_buttons.Select(image => image.GetComponent<Button>()).ToArray();
		// Kept only by Engine's object list, which is enough for Frame to call its Start and
		// Update.
		Add<Helper>("RingToneHelper", null);

		// The template stays inactive and outside Table, so Frame never runs it; Instantiate
		// copies activeSelf and remaps the four fields below to each copy's own children.
		SongCellLogic cell = Add<SongCellLogic>("Cell", null);
		cell.gameObject.SetActive(false);
		main_logic.cell_prefab = cell.gameObject;
		cell.name_text = Add<Text>("Name", cell.gameObject.transform);
		cell.second_text = Add<Text>("Second", cell.gameObject.transform);
		cell.progress_image = Add<Image>("Progress", cell.gameObject.transform);
		cell.song_time_image = Add<Image>("Time", cell.gameObject.transform);

		theme_rules = Add<ThemeRules>("Theme", null);
		theme_rules.main_logic = main_logic;
		// Daylight is index 0 with app id 13, Night is index 1 with 14; the tests' catalogue rows
		// use these ids.
		theme_rules.themes = new[] { Theme("Daylight", "13", 0.9f), Theme("Night", "14", 0.1f) };
		theme_rules.headers = new[] { header };
		theme_rules.header_texts = theme_rules.fonts = new[] { title };
		theme_rules.backgrounds = new[] { background };
		theme_rules.buttons1 = menu_buttons;
		theme_rules.selected_color_buttons = use_canvas.buttons;
		theme_rules.song_list_buttons = page_buttons;
		theme_rules.use_canvas_buttons = use_buttons;
		theme_rules.texts1 = new[] { cell.name_text, cell.second_text };
		theme_rules.name_texts = new[] { theme_name };
		theme_rules.playing_circle_color = cell.progress_image;
		theme_rules.active_theme_index = theme_index;
		theme_rules.EnactTheme();
	}

	/// <summary>
	/// Transform is fetched, not added, because every GameObject already holds one; a null parent
	/// leaves a root object.
	/// </summary>
	static T Add<T>(string name, Transform parent) where T : Component, new()
	{
		GameObject game_object = new GameObject(name);
		game_object.transform.SetParent(parent, false);
		return typeof(T) == typeof(Transform) ? game_object.GetComponent<T>() : game_object.AddComponent<T>();
	}

	static Image[] Buttons(Transform parent, params string[] names)
	{
		return names.Select(name => Add<Button>(name, parent).gameObject.AddComponent<Image>()).ToArray();
	}

	static UseCanvas Popup(string name, Transform canvas)
	{
		UseCanvas popup = Add<UseCanvas>(name, canvas);
		popup.gameObject.SetActive(false);
		popup.window = Add<Transform>("Window", popup.gameObject.transform);
		popup.title_text = Add<Text>("Title", popup.window);
		return popup;
	}

	/// <summary>
	/// Runs the action only while the button's object is active in the hierarchy and not
	/// non-interactable; an object without a Button passes. An ignored tap still gets its frames
	/// and its screen.
	/// </summary>
	static Action Tap(Component button, Action action)
	{
		return () =>
		{
			if (button.gameObject.activeInHierarchy && button.GetComponent<Button>()?.interactable != false)
			{
				action();
			}
		};
	}

	/// <summary>
	/// words[1] is the 1-based position among visible cells, as Screen numbers them; a position
	/// past the end gives null and the call is skipped, while a missing or non-numeric word throws
	/// inside the tap and Engine.Run logs it.
	/// </summary>
	SongCellLogic Cell(string[] words)
	{
		return main_logic.table_transform.children.Select(child => child.GetComponent<SongCellLogic>()).Where(cell => cell != null && cell.gameObject.activeInHierarchy).ElementAtOrDefault(int.Parse(words[1]) - 1);
	}

	/// <summary>
	/// Each Color field gets (shade, step, 1 - shade), with step rising 0.05 per field, so Night's
	/// first field from GetFields is (0.1, 0.05, 0.9) and its second (0.1, 0.10, 0.9); the Sprite
	/// and Font are new objects that the tests compare by reference.
	/// </summary>
	static ThemeDefinition Theme(string name, string url_app_id, float shade)
	{
		ThemeDefinition theme = new ThemeDefinition { name = name, url_app_id = url_app_id, backgrounds = new Sprite(), fonts = new Font() };
		float step = 0.0f;
		foreach (FieldInfo field in typeof(ThemeDefinition).GetFields().Where(field => field.FieldType == typeof(Color)))
		{
			field.SetValue(theme, new Color(shade, step += 0.05f, 1.0f - shade));
		}
		return theme;
	}

	public string Command(string command)
	{
		string[] words = command.Split(' ');
		// back, play and use skip Tap's visibility check; escape only sets the key, which Frame
		// clears after the first frame; cancel picks its popup now, before any frame runs.
		Action tap = words[0] switch
		{
			"ringtones" => Tap(menu_buttons[0], main_logic.RingTonesClicked),
			"back" => main_logic.BackToMainMenu,
			"next" => Tap(main_logic.next_100_ringtones_button, main_logic.ForwardOnePage),
			"previous" => Tap(main_logic.previous_100_ringtones_button.transform, main_logic.BackOnePage),
			"escape" => () => Input.key_down = KeyCode.Escape,
			"moreapps" => Tap(menu_buttons[1], main_logic.MoreAppsClicked),
			"moreringtones" => Tap(menu_buttons[2], main_logic.MoreRingTonesClicked),
			"wait" => () => { },
			"play" => () => Cell(words)?.Clicked(),
			"use" => () => Cell(words)?.UseClicked(),
			"ringtone" => Tap(use_canvas.buttons[0], use_canvas.SetAsRingtone),
			"alarm" => Tap(use_canvas.buttons[1], use_canvas.SetAsAlarm),
			"notification" => Tap(use_canvas.buttons[2], use_canvas.SetAsNotification),
			"cancel" => (use_canvas.popup.gameObject.activeSelf ? use_canvas.popup : use_canvas).Cancel,
			_ => null
		};
		if (tap == null)
		{
			return "unknown command: " + command + "\n";
		}
		Engine.Run(tap);
		// At the stub's 1/60 s per frame this is half a second per command, slept in real time
		// too, wait included.
		for (int frame = 0; frame < 30; frame++)
		{
			Engine.Frame();
		}
		return Screen();
	}

	public string Screen()
	{
		StringBuilder screen = new StringBuilder();
		// Read from the main menu's own flag, so any screen with it hidden reads as the song list.
		screen.AppendLine((main_logic.main_menu_gameobject.activeSelf ? "[main menu]" : "[song list]") + " theme: " + theme_rules.name_texts[0].text);
		int position = 0;
		foreach (Transform child in main_logic.table_transform.children.Where(child => child.gameObject.activeInHierarchy))
		{
			SongCellLogic cell = child.GetComponent<SongCellLogic>();
			// Cells are numbered in order; other children print their name in parentheses.
			screen.AppendLine(cell == null ? "  (" + child.gameObject.name + ")" : $"  {++position}. {cell.name_text.text} | {cell.second_text.text} | progress {cell.progress_image.fillAmount:0.00} time {cell.song_time_image.fillAmount:0.00}");
		}
		foreach (UseCanvas popup in new[] { use_canvas, use_canvas.popup }.Where(popup => popup.gameObject.activeSelf))
		{
			// One line per showing popup: its title, then each button, marked off when not
			// interactable.
			screen.AppendLine("  [" + popup.title_text.text + "]" + string.Concat(popup.buttons.Select(button => " (" + button.gameObject.name + (button.interactable ? ")" : " off)"))));
		}
		return screen.ToString();
	}

	public static void Main(string[] args)
	{
		// Defaults to a local server on port 8080 and theme 0; the first wait prints the opening
		// screen.
		Player player = new Player(args.Length > 0 ? args[0] : "http://127.0.0.1:8080/", args.Length > 1 ? int.Parse(args[1]) : 0);
		Console.Write(player.Command("wait"));
		for (string line; (line = Console.ReadLine()) != null; )
		{
			Console.Write(player.Command(line));
		}
	}
}
