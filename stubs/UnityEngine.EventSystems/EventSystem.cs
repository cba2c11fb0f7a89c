// Stand-in for Unity's event system (UnityEngine.EventSystems): UIBehaviour (the base of the UI components),
// EventSystem, the event data, the handler interfaces and EventTrigger. Nothing is drawn, so nothing is hit:
// RaycastAll finds no UI under a point. The host sends pointer events by calling the handlers itself
// (e.g. trigger.OnPointerDown(new PointerEventData(EventSystem.current))); EventTrigger then runs its entries.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }
		public virtual bool IsActive() => isActiveAndEnabled;
	}

	public class EventSystem : UIBehaviour
	{
		private static readonly List<EventSystem> s_systems = new List<EventSystem>();

		/// <summary>The enabled event system (the first one enabled while none was current).</summary>
		public static EventSystem current
		{
			get
			{
				s_systems.RemoveAll(s => s == null);
				return s_systems.Count > 0 ? s_systems[0] : null;
			}
			// Setting a system that was never enabled inserts it at the front in this stub; Unity
			// only moves one already in its list and logs an error otherwise.
			set
			{
				if (value == null) return;
				s_systems.Remove(value);
				s_systems.Insert(0, value);
			}
		}

		private GameObject _selected;

		public GameObject currentSelectedGameObject => _selected;

		protected override void OnEnable() { base.OnEnable(); s_systems.Add(this); }
		protected override void OnDisable() { s_systems.Remove(this); base.OnDisable(); }

		/// <summary>Nothing is drawn: no UI is under any point, so no result is added.</summary>
		public void RaycastAll(PointerEventData eventDataCurrentPosition, List<RaycastResult> raycastResults) { }
	}

	public abstract class AbstractEventData
	{
	}

	public class BaseEventData : AbstractEventData
	{
		private readonly EventSystem _eventSystem;
		public BaseEventData(EventSystem eventSystem) { _eventSystem = eventSystem; }
	}

	public class PointerEventData : BaseEventData
	{
		/// <summary>
		/// Only Left exists in this stub; Unity's InputButton also has Right and Middle.
		/// </summary>
		public enum InputButton { Left = 0 }

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		public Vector2 position { get; set; }
		public InputButton button { get; set; }
	}

	public struct RaycastResult
	{
	}

	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
	public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
	public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
	public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
	public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
	public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }

	/// <summary>
	/// UpdateSelected (8), Move (11) and InitializePotentialDrag (12), which Unity defines, are
	/// missing here, and this trigger has no handlers for them.
	/// </summary>
	public enum EventTriggerType
	{
		PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4, Drag = 5, Drop = 6,
		Scroll = 7, Select = 9, Deselect = 10,
		BeginDrag = 13, EndDrag = 14, Submit = 15, Cancel = 16
	}

	public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler,
		IPointerUpHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler,
		IScrollHandler, ISelectHandler, IDeselectHandler, ISubmitHandler, ICancelHandler
	{
		[Serializable]
		public class TriggerEvent : UnityEvent<BaseEventData> { }

		[Serializable]
		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}

		[SerializeField] private List<Entry> m_Delegates;

		public List<Entry> triggers
		{
			get => m_Delegates ?? (m_Delegates = new List<Entry>());
			set => m_Delegates = value;
		}

		/// <summary>Runs the callback of every entry of that type.</summary>
		private void Execute(EventTriggerType id, BaseEventData eventData)
		{
			foreach (var entry in triggers.ToArray())
				if (entry.eventID == id && entry.callback != null)
					entry.callback.Invoke(eventData);
		}

		public virtual void OnPointerEnter(PointerEventData eventData) => Execute(EventTriggerType.PointerEnter, eventData);
		public virtual void OnPointerExit(PointerEventData eventData) => Execute(EventTriggerType.PointerExit, eventData);
		public virtual void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);
		public virtual void OnPointerUp(PointerEventData eventData) => Execute(EventTriggerType.PointerUp, eventData);
		public virtual void OnPointerClick(PointerEventData eventData) => Execute(EventTriggerType.PointerClick, eventData);
		public virtual void OnBeginDrag(PointerEventData eventData) => Execute(EventTriggerType.BeginDrag, eventData);
		public virtual void OnDrag(PointerEventData eventData) => Execute(EventTriggerType.Drag, eventData);
		public virtual void OnEndDrag(PointerEventData eventData) => Execute(EventTriggerType.EndDrag, eventData);
		public virtual void OnDrop(PointerEventData eventData) => Execute(EventTriggerType.Drop, eventData);
		public virtual void OnScroll(PointerEventData eventData) => Execute(EventTriggerType.Scroll, eventData);
		public virtual void OnSelect(BaseEventData eventData) => Execute(EventTriggerType.Select, eventData);
		public virtual void OnDeselect(BaseEventData eventData) => Execute(EventTriggerType.Deselect, eventData);
		public virtual void OnSubmit(BaseEventData eventData) => Execute(EventTriggerType.Submit, eventData);
		public virtual void OnCancel(BaseEventData eventData) => Execute(EventTriggerType.Cancel, eventData);
	}
}
