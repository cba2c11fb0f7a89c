// Stand-in for the device's share sheet (the NativeShare plugin, yasirkula): the calls the game makes.
// No sheet opens: Share() prints the text and files it was given, and keeps them as the last share.
using System.Collections.Generic;
using UnityEngine;

public class NativeShare
{
	private readonly List<string> _files = new List<string>();
	private string _text = string.Empty;

	public static int shareCount { get; private set; }
	public static string lastText { get; private set; }
	public static IReadOnlyList<string> lastFiles { get; private set; } = new List<string>();

	public NativeShare SetText(string text)
	{
		_text = text;
		return this;
	}

	public NativeShare AddFile(string filePath)
	{
		_files.Add(filePath);
		return this;
	}

	public void Share()
	{
		shareCount++;
		lastText = _text;
		lastFiles = _files.ToArray();

		Debug.Log("[Share sheet] text: " + _text);
		foreach (string file in _files)
		{
			Debug.Log("[Share sheet] file: " + file);
		}
	}
}
