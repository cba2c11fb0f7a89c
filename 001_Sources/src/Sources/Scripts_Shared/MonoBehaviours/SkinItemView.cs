using UnityEngine;
using UnityEngine.UI;

namespace TORDATRA.TelbetorStarterKit
{
	/// <summary>
	/// One skin tile of a store: shows its skin and whether it is locked. A click selects the skin if it is unlocked.
	/// </summary>
	[RequireComponent(typeof(Button))]
	public class SkinItemView : MonoBehaviour
	{
		[SerializeField]
		protected Renderer _preview;
		[SerializeField]
		protected GameObject _lock;

		public SkinData data { get; private set; }

		protected virtual void Awake()
		{
			GetComponent<Button>().onClick.AddListener(OnClick);
		}

		public void Init(SkinData skin)
		{
			data = skin;
			data.Apply(_preview);
			RefreshLockStatus();
		}

		public virtual void RefreshLockStatus()
		{
			_lock.SetActive(!data.isUnlocked);
		}

		protected virtual void OnClick()
		{
			if (data.isUnlocked)
			{
				SkinManager.instance.SetSelectedSkin(data);
			}
		}
	}
}
