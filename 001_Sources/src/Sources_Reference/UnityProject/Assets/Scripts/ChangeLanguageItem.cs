/*
 * One flag in a language picker. SetItem gives it a sprite, a language id and a click callback,
 * and OnClick passes the id to that callback. SetItemSelected turns on the Outline of the flag
 * image when the item is selected.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TORDATRA.TelbetorStarterKit
{
	public class ChangeLanguageItem : MonoBehaviour
	{
#pragma warning disable CS0649 // Field is never assigned to, and will always have its default value null
		[SerializeField]
		Image flagImage;
#pragma warning restore CS0649 // Field is never assigned to, and will always have its default value null
		/// <summary>
		/// Stays "Unset" until SetItem runs, and OnClick does nothing while no callback is set.
		/// </summary>
		string _idLanguage = "Unset";

		Action<string> _toDoOnclick;
		public string GetIDLanguage() => _idLanguage;

		public void SetItem(Sprite sprite, string idLanguage, Action<string> toDoOnclick)
		{
			_idLanguage = idLanguage;
			flagImage.sprite = sprite;
			_toDoOnclick = toDoOnclick;
		}

		public void SetItemSelected(bool selected)
		{
			flagImage.GetComponent<Outline>().enabled = selected;
		}

		public void OnClick()
		{
			_toDoOnclick?.Invoke(_idLanguage);
		}
	}
}
