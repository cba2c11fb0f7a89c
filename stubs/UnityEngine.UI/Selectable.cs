// Stand-in for Unity's UI (UnityEngine.UI): the controls (Selectable, Button, ScrollRect).
// Nothing is drawn or hit: the host clicks a button by invoking it (button.onClick.Invoke(), or OnPointerClick,
// which like Unity's only clicks an active, interactable button); the controls keep the values set on them.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour, ISelectHandler, IDeselectHandler
	{
		[SerializeField] private bool m_Interactable = true;

		public bool interactable { get => m_Interactable; set => m_Interactable = value; }

		/// <summary>Interactable, and no enabled CanvasGroup on it or its parents (up to one ignoring its parents) forbids it.</summary>
		public virtual bool IsInteractable()
		{
			if (!m_Interactable) return false;
			for (Transform t = transform; t != null; t = t.parent)
			{
				foreach (var g in t.GetComponents<CanvasGroup>())
				{
					if (!g.enabled) continue;
					if (!g.interactable) return false;
					if (g.ignoreParentGroups) return true;
				}
			}
			return true;
		}

		public virtual void OnSelect(BaseEventData eventData) { }
		public virtual void OnDeselect(BaseEventData eventData) { }
	}

	public class Button : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

		private void Press()
		{
			if (!IsActive() || !IsInteractable()) return;
			m_OnClick.Invoke();
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
			Press();
		}

		public virtual void OnSubmit(BaseEventData eventData) => Press();
	}

	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour
	{
		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2> { }

		[SerializeField] private RectTransform m_Content;
		[SerializeField] private RectTransform m_Viewport;
		[SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
		[SerializeField] private float m_HorizontalPosition;
		[SerializeField] private float m_VerticalPosition = 1f;

		public RectTransform content { get => m_Content; set => m_Content = value; }
		public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }

		public float verticalNormalizedPosition
		{
			get => m_VerticalPosition;
			set => SetPosition(m_HorizontalPosition, value);
		}

		private void SetPosition(float h, float v)
		{
			if (h == m_HorizontalPosition && v == m_VerticalPosition) return;
			m_HorizontalPosition = h;
			m_VerticalPosition = v;
			m_OnValueChanged.Invoke(new Vector2(h, v));
		}
	}
}
