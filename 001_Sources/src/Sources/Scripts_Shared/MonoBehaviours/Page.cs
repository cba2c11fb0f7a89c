using UnityEngine;


namespace TORDATRA.TelbetorStarterKit
{
	public class Page : MonoBehaviour
	{
		#region Fields

		[SerializeField]
		[Tooltip("Index of the Mode to set when this page is focused (set to negative if none).")]
		string _id;
		public string id
		{
			get
			{
				// Falls back to the GameObject name when no id is set in the inspector.
				if (string.IsNullOrEmpty(_id))
				{
					return name;
				}
				return _id;
			}
		}

		[SerializeField]
		[Tooltip("Index of the Mode to set when this page is focused (set to negative if none).")]
		private int _modeId = -1;

		public int modeId
		{
			get { return _modeId; }
		}

		protected PageView pageView { get; private set; }
		protected int pageNumber { get; private set; }

		#endregion


		// Called immediately after page is instantiated to initialize game reference.
		public void Initialize(PageView pageView, int pageNumber)
		{
			// pageView and pageNumber are set before OnInitialize, so overrides can rely on them.
			this.pageView = pageView;
			this.pageNumber = pageNumber;
			OnInitialize();
		}

		public void Focus()
		{
			OnFocused();
		}

		/// <summary>
		/// Focus and Hide only forward to the overridables and change no state here.
		/// </summary>
		public void Hide()
		{
			OnHide();
		}


		#region Overridables

		// Any post-init setup you want, called after Initialize().
		protected virtual void OnInitialize() { }

		// Called when this page is focused on (ie. pages containing mode switch buttons initialize here).
		protected virtual void OnFocused() { }

		protected virtual void OnHide() { }

		#endregion
	}
}
