using UnityEngine;
using UnityEngine.UI;

namespace TORDATRA.TelbetorStarterKit
{
	/// <summary>
	/// Base of the scripts that drive the Button they sit on.
	/// </summary>
	[RequireComponent(typeof(Button))]
	public abstract class ButtonController : MonoBehaviour
	{
		protected Button _button;

		protected virtual void Awake()
		{
			_button = GetComponent<Button>();
		}
	}
}
