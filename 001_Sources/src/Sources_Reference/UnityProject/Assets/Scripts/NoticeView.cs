using System.Collections.Generic;
using UnityEngine;

// Shows the Notices under it one message at a time, the others wait in a queue.
public class NoticeView : MonoBehaviour
{
	private Queue<KeyValuePair<string, Notice>> _queue = new Queue<KeyValuePair<string, Notice>>();
	private Notice _activeNotice;

	public void EnqueueNotice(string message, Notice notice)
	{
		_queue.Enqueue(new KeyValuePair<string, Notice>(message, notice));

		if (_activeNotice == null)
		{
			ShowNext();
		}
	}

	// The active notice's time is over: true if it stays shown with the next message (the next one is for it).
	public bool NotifyNoticeEnded()
	{
		if (_queue.Count > 0 && _queue.Peek().Value == _activeNotice)
		{
			_activeNotice.Show(_queue.Dequeue().Key);
			return true;
		}

		_activeNotice = null;
		ShowNext();
		return false;
	}

	public void SetNoticeInactive(Notice notice)
	{
		if (notice == _activeNotice)
		{
			_activeNotice = null;
			ShowNext();
		}
	}

	private void ShowNext()
	{
		if (_queue.Count > 0)
		{
			KeyValuePair<string, Notice> next = _queue.Dequeue();
			_activeNotice = next.Value;
			_activeNotice.Show(next.Key);
		}
	}
}
