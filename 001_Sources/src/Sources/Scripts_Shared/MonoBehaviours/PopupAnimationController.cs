/*
 * Drives the Close bool of a popup animator. Any popup showing clears it and enables the animator,
 * and any popup button press sets it. The subscriptions last from Awake to OnDestroy.
 */
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
	[RequireComponent(typeof(Animator))]
	public class PopupAnimationController : MonoBehaviour
	{
		[SerializeField]
		private Animator _animator;

		void Awake()
		{
			PopupView.onPopupShow += OnPopupShow;
			PopupView.onButtonPressed += OnPopupButtonPressed;
		}

		void OnDestroy()
		{
			PopupView.onPopupShow -= OnPopupShow;
			PopupView.onButtonPressed -= OnPopupButtonPressed;
		}

		void OnPopupShow()
		{
			// Only an animator that is active in the hierarchy is reset and re-enabled.
			if (_animator != null && _animator.gameObject.activeInHierarchy)
			{
				_animator.SetBool("Close", false);
				_animator.enabled = true;
			}
		}

		void OnPopupButtonPressed (bool isMainButton)
		{
			_animator.SetBool("Close", true);
		}
	}
}
