/*
 * A timed notice inside a NoticeView. Show sets the text, restarts the animator from its hidden
 * state with Show set to true, and starts a timer. After _duration seconds, Hide lowers the flag
 * and marks the notice inactive only when the view reports that the notice has not ended.
 * ForceHide always does both. OnAwake, OnShow and OnHide are hooks for subclasses.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Notice : MonoBehaviour
{
	[SerializeField]
	protected Text _text;
	[SerializeField]
	protected float _duration;
	[SerializeField]
	protected Animator _animator;

	protected NoticeView _noticeView;

	void Awake()
	{
		_noticeView = GetComponentInParent<NoticeView>();
		OnAwake();
	}

	public void Show(string text)
	{
		_text.text = text;

		if (_animator != null)
		{
			_animator.Play("MissionNoticesHidden");
			_animator.SetBool("Show", true);
		}

		StartCoroutine(DelayUntilHide());

		OnShow();
	}

	IEnumerator DelayUntilHide()
	{
		yield return new WaitForSeconds(_duration);

		Hide();
	}

	void Hide()
	{
		// When the view returns true, the animator and the active state are left as they are, and
		// only OnHide runs.
		if(!_noticeView.NotifyNoticeEnded() && _animator != null)
		{
			_animator.SetBool("Show", false);
			_noticeView.SetNoticeInactive(this);
		}

		OnHide();
	}

	public void ForceHide()
	{
		if(_animator != null)
		{
			_animator.SetBool("Show", false);
		}

		OnHide();

		// The view is told the notice is inactive even when there is no animator, unlike the timed
		// Hide.
		_noticeView.SetNoticeInactive(this);
	}

	protected virtual void OnAwake() { }
	protected virtual void OnShow() { }
	protected virtual void OnHide() { }
}
