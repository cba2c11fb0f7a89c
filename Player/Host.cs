// The host's part of the start: Unity would load the scene and run its player loop on the device's input;
// here the scene is built by Scene.Build and the engine stand-in's frame loop runs on typed commands.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Globalization;
using System.Linq;
using System.Text;
using SpinnyGun;
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Host
{
	// A fresh start, as a new process: the game's statics reloaded, the scene built, its PlayerPrefs in prefsPath
	// (or the default file) and its saved files in a folder beside them.
	public static void Start(string prefsPath = null)
	{
		EngineLoop.Reset();
		ReloadStatics();
		if (prefsPath != null)
		{
			PlayerPrefs.filePath = prefsPath;
		}
		Application.persistentDataPath = PlayerPrefs.filePath + ".data";
		Scene.Build();
		EngineLoop.Run(1f);
	}

	// Clears the static events, objects and collections of the game's types (and of the generic bases they close),
	// as a new process starts with none (a collection that its initializer makes, seen at the first start, starts empty).
	static readonly Dictionary<FieldInfo, Type> _initialCollections = new Dictionary<FieldInfo, Type>();

	static void ReloadStatics()
	{
		HashSet<Type> types = new HashSet<Type> { typeof(PoolingManager<Bullet>) };
		foreach (Type type in typeof(SpinnyGunMode).Assembly.GetTypes())
		{
			for (Type t = type; t != null && !t.ContainsGenericParameters && t.Assembly == type.Assembly; t = t.BaseType)
			{
				types.Add(t);
			}
		}
		foreach (Type type in types)
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			{
				Type fieldType = field.FieldType;
				if (!field.IsInitOnly && !field.IsLiteral && (typeof(Delegate).IsAssignableFrom(fieldType) || typeof(Object).IsAssignableFrom(fieldType) || typeof(System.Collections.ICollection).IsAssignableFrom(fieldType) || fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(PoolingManager<>)))
				{
					if (!_initialCollections.TryGetValue(field, out Type initial))
					{
						object value = field.GetValue(null);
						initial = _initialCollections[field] = value is System.Collections.ICollection && !value.GetType().IsArray ? value.GetType() : null;
					}
					field.SetValue(null, initial != null ? Activator.CreateInstance(initial) : null);
				}
			}
		}
	}

	// Runs one command line; false once the player quits.
	public static bool Do(string line)
	{
		string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
		{
			return true;
		}
		string argument = words.Length > 1 ? words[1].Trim() : "";
		switch (words[0])
		{
			case "tap":
				Input.SetButton("Fire1", true);
				EngineLoop.Step();
				Input.SetButton("Fire1", false);
				EngineLoop.Step();
				break;
			case "hold":
				Input.SetButton("Fire1", true);
				EngineLoop.Step();
				break;
			case "release":
				Input.SetButton("Fire1", false);
				EngineLoop.Step();
				break;
			case "click":
				Click(argument);
				break;
			case "wait":
				if (!float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
				{
					Console.WriteLine("wait needs a number of seconds: " + argument);
					break;
				}
				EngineLoop.Run(seconds);
				break;
			case "pause":
				EngineLoop.ApplicationPause(true);
				EngineLoop.Step();
				break;
			case "resume":
				EngineLoop.ApplicationPause(false);
				EngineLoop.Step();
				break;
			case "back":
				Input.SetKeyDown(KeyCode.Escape);
				EngineLoop.Step();
				EngineLoop.Step();
				break;
			case "show":
				Console.Write(Show());
				break;
			case "quit":
				EngineLoop.ApplicationPause(true);
				EngineLoop.ApplicationQuit();
				return false;
			default:
				Console.WriteLine("unknown command: " + words[0]);
				break;
		}
		return !Application.hasQuit;
	}

	// Clicks the active, interactable button whose game object has that name.
	public static void Click(string name)
	{
		Button button = Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == name && b.IsInteractable() && Seen(b));
		if (button == null)
		{
			Console.WriteLine("no button " + name);
			return;
		}
		try
		{
			button.onClick.Invoke();
		}
		catch (Exception exception)
		{
			Debug.LogException(exception);
		}
		EngineLoop.Step();
	}

	// The direction's angle on the ring, counterclockwise from the right.
	public static int Angle(Vector3 direction)
	{
		return ((int)Math.Round(Math.Atan2(direction.y, direction.x) * 180 / Math.PI) + 360) % 360;
	}

	// Whether the player sees it: a popup that another one replaced stays active behind it, disabled, and hidden.
	static bool Seen(Component component)
	{
		Popup popup = component.GetComponentInParent<Popup>();
		return popup == null || popup.enabled;
	}

	// What the screen holds: the open views and popups, and the text of every active Text.
	public static string Show()
	{
		StringBuilder screen = new StringBuilder();
		View[] views = Object.FindObjectsOfType<View>().Where(v => v.isOpen).ToArray();
		screen.AppendLine("views: " + string.Join(", ", views.Select(v => v.GetType().Name)));
		Popup[] popups = Object.FindObjectsOfType<Popup>().Where(Seen).ToArray();
		screen.AppendLine("popups: " + string.Join(", ", popups.Select(p => p.GetType().Name)));
		screen.AppendLine("buttons: " + string.Join(", ", Object.FindObjectsOfType<Button>().Where(b => b.IsInteractable() && Seen(b)).Select(b => b.name).Distinct()));
		SGInGameView hud = views.OfType<SGInGameView>().FirstOrDefault();
		if (hud != null)
		{
			screen.AppendLine("ammo: " + hud.ammoContainer.GetComponentsInChildren<Animator>().Count(a => a.GetBool("HasAmmo")) + ", lives: " + Object.FindObjectsOfType<LifeAnimatorHandler>().Length);
		}
		Gun gun = Object.FindObjectsOfType<Gun>().FirstOrDefault(g => g.CompareTag("Player"));
		Target[] targets = Object.FindObjectsOfType<Target>();
		if (gun != null && targets.Length > 0)
		{
			screen.AppendLine("gun aims at " + Angle(gun.equippedGun.muzzle.right) + "°, targets: " + string.Join(", ", targets.Select(t => t.name.Replace("(Clone)", "") + " at " + Angle(t.transform.position) + "°")));
		}
		foreach (Text text in Object.FindObjectsOfType<Text>())
		{
			if (text.enabled && !string.IsNullOrEmpty(text.text) && Seen(text))
			{
				screen.AppendLine("  " + text.name + ": " + text.text.Replace("\n", " "));
			}
		}
		return screen.ToString();
	}
}
