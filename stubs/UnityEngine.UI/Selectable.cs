// Stand-in for Unity's UI (UnityEngine.UI): the controls (Selectable, Button, Toggle, Slider, ScrollRect).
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
		[SerializeField] private Graphic m_TargetGraphic;

		public bool interactable { get => m_Interactable; set => m_Interactable = value; }
		public Graphic targetGraphic { get => m_TargetGraphic; set => m_TargetGraphic = value; }
		public Image image { get => m_TargetGraphic as Image; set => m_TargetGraphic = value; }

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

		public virtual void Select()
		{
			if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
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

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

		[SerializeField] private bool m_IsOn;
		public ToggleEvent onValueChanged = new ToggleEvent();

		public bool isOn
		{
			get => m_IsOn;
			set
			{
				if (m_IsOn == value) return;
				m_IsOn = value;
				onValueChanged.Invoke(m_IsOn);
			}
		}

		public void SetIsOnWithoutNotify(bool value) => m_IsOn = value;

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (IsActive() && IsInteractable()) isOn = !isOn;
		}
	}

	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float> { }

		[SerializeField] private float m_MinValue;
		[SerializeField] private float m_MaxValue = 1f;
		[SerializeField] private bool m_WholeNumbers;
		[SerializeField] private float m_Value;
		public SliderEvent onValueChanged = new SliderEvent();

		public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value, false); } }
		public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value, false); } }
		public bool wholeNumbers { get => m_WholeNumbers; set { m_WholeNumbers = value; Set(m_Value, false); } }
		public float value { get => m_Value; set => Set(value, true); }

		public float normalizedValue
		{
			get => m_MaxValue == m_MinValue ? 0f : (m_Value - m_MinValue) / (m_MaxValue - m_MinValue);
			set => this.value = m_MinValue + (m_MaxValue - m_MinValue) * Math.Clamp(value, 0f, 1f);
		}

		public void SetValueWithoutNotify(float input) => Set(input, false);

		private void Set(float input, bool notify)
		{
			float v = Math.Clamp(input, Math.Min(m_MinValue, m_MaxValue), Math.Max(m_MinValue, m_MaxValue));
			if (m_WholeNumbers) v = MathF.Round(v);
			if (v == m_Value) return;
			m_Value = v;
			if (notify) onValueChanged.Invoke(v);
		}
	}

	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour
	{
		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2> { }

		public enum MovementType { Unrestricted = 0, Elastic = 1, Clamped = 2 }

		[SerializeField] private RectTransform m_Content;
		[SerializeField] private RectTransform m_Viewport;
		[SerializeField] private bool m_Horizontal = true;
		[SerializeField] private bool m_Vertical = true;
		[SerializeField] private MovementType m_MovementType = MovementType.Elastic;
		[SerializeField] private bool m_Inertia = true;
		[SerializeField] private float m_ScrollSensitivity = 1f;
		[SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
		[SerializeField] private float m_HorizontalPosition;
		[SerializeField] private float m_VerticalPosition = 1f;

		public RectTransform content { get => m_Content; set => m_Content = value; }
		public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
		public bool horizontal { get => m_Horizontal; set => m_Horizontal = value; }
		public bool vertical { get => m_Vertical; set => m_Vertical = value; }
		public MovementType movementType { get => m_MovementType; set => m_MovementType = value; }
		public bool inertia { get => m_Inertia; set => m_Inertia = value; }
		public float scrollSensitivity { get => m_ScrollSensitivity; set => m_ScrollSensitivity = value; }
		public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
		public Vector2 velocity { get; set; }

		/// <summary>Kept as values (nothing is laid out); setting a new position raises onValueChanged.</summary>
		public float horizontalNormalizedPosition
		{
			get => m_HorizontalPosition;
			set => SetPosition(value, m_VerticalPosition);
		}

		public float verticalNormalizedPosition
		{
			get => m_VerticalPosition;
			set => SetPosition(m_HorizontalPosition, value);
		}

		public Vector2 normalizedPosition
		{
			get => new Vector2(m_HorizontalPosition, m_VerticalPosition);
			set => SetPosition(value.x, value.y);
		}

		private void SetPosition(float h, float v)
		{
			if (h == m_HorizontalPosition && v == m_VerticalPosition) return;
			m_HorizontalPosition = h;
			m_VerticalPosition = v;
			m_OnValueChanged.Invoke(new Vector2(h, v));
		}

		public virtual void StopMovement() => velocity = new Vector2(0f, 0f);
	}
}
