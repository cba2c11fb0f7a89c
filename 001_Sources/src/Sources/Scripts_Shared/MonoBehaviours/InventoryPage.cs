/*
 * Base page showing the skin items of one category, with a selection marker placed on the selected
 * item. OnInitialize has the subclass create the items, collects their views, subscribes to
 * SkinManager events and selects the current skin. Start repeats that selection once layout
 * exists, and OnDestroy unsubscribes. Hiding or focusing the page scrolls the list so the marker
 * is centred.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TORDATRA.TelbetorStarterKit
{
	public abstract class InventoryPage : Page
	{
		/// <summary>
		/// Only selection events for this category move the marker.
		/// </summary>
		[SerializeField]
		protected string _category;

		[SerializeField]
		protected SkinItemView _skinItemPrefab;
		[SerializeField]
		protected RectTransform _itemSelection;
		[SerializeField]
		protected ScrollRect _scrollRect;

		[SerializeField]
		protected Transform _socialItemsContainer;

		SkinItemView[] _skinItems;

		#region implemented abstract & virtual members

		protected override void OnInitialize()
		{
			OnPopulateWithItems();

			// Collected after OnPopulateWithItems so that subclass-created items are included;
			// without the include-inactive flag, only active views are found.
			_skinItems = GetComponentsInChildren<SkinItemView>();

			SkinManager.onSkinSelected += SkinSelectionCallback;
			SkinManager.onSkinUnlocked += OnSkinUnlocked;
			SkinManager.onSkinLocked += OnSkinLocked;

			// Forcing a canvas update first gives the items current layout positions before the
			// marker is placed on one.
			Canvas.ForceUpdateCanvases();
			SkinSelectionCallback(SkinManager.instance.GetSelectedSkin(_category), _category);
		}

		void OnSkinUnlocked(SkinData unlockedSkin, bool isGacha)
		{
			// Only the first view whose data matches is refreshed.
			foreach (SkinItemView item in _skinItems)
			{
				if (item.data == unlockedSkin)
				{
					item.RefreshLockStatus();
					return;
				}
			}
		}

		void OnSkinLocked(SkinData lockedSkin)
		{
			foreach (SkinItemView item in _skinItems)
			{
				if (item.data == lockedSkin)
				{
					item.RefreshLockStatus();
					return;
				}
			}
		}

		protected override void OnHide()
		{
			CenterOnSelectedItem();
		}

		protected override void OnFocused()
		{
			CenterOnSelectedItem();
		}

		protected virtual void Start()
		{
			// A null array means OnInitialize has not run yet, so there are no views to search.
			if (_skinItems == null)
				return;

			Canvas.ForceUpdateCanvases();
			SkinSelectionCallback(SkinManager.instance.GetSelectedSkin(_category), _category);
		}

		protected virtual void OnDestroy()
		{
			SkinManager.onSkinSelected -= SkinSelectionCallback;
			SkinManager.onSkinUnlocked -= OnSkinUnlocked;
			SkinManager.onSkinLocked -= OnSkinLocked;
		}

		void SkinSelectionCallback(SkinData selectedSkin, string skinCategory)
		{
			if (skinCategory != _category)
				return;

			foreach (SkinItemView item in _skinItems)
			{
				if (item.data == selectedSkin)
				{
					OnSkinSelected(item);
					return;
				}
			}

			// Reached when no view holds the selected skin, which includes a null selected skin.
			Debug.LogError("Could not find item view of the selected skin.");
		}

		#endregion

		protected abstract void OnPopulateWithItems();

		protected virtual void OnSkinSelected(SkinItemView item)
		{
			item.RefreshLockStatus();

			// Parenting the marker to the item makes it follow the item. Setting it as the last
			// sibling draws it on top, and a zero local position puts it on the item's pivot.
			_itemSelection.SetParent(item.transform);
			_itemSelection.SetAsLastSibling();
			_itemSelection.localPosition = Vector3.zero;
		}

		protected void CenterOnItem(RectTransform itemToCenter)
		{
			_scrollRect.verticalNormalizedPosition = GetNormalizedPosition(itemToCenter, _scrollRect);
		}

		public virtual void CenterOnSelectedItem()
		{
			if (_itemSelection != null && _scrollRect != null)
			{
				// Centring on the marker centres the selected item, since the marker sits on it.
				CenterOnItem(_itemSelection);
			}
		}

		public static float GetNormalizedPosition(RectTransform itemToCenter, ScrollRect scrollrect)
		{
			if (itemToCenter == null || scrollrect == null)
				return 0;

			// Distance of the item below the content origin, taken as an absolute y in content
			// space.
			float itemPositionV = Mathf.Abs(scrollrect.content.transform.InverseTransformPoint(itemToCenter.transform.position).y);

			float totalScrollableSpace = scrollrect.content.rect.height - scrollrect.viewport.rect.height;

			// Example: content 1000 and viewport 400 give 600 of scrollable space, so an item 500
			// down gives (600 - 500 + 200) / 600 = 0.5. An item at 0 gives 800 / 600, which clamps
			// to 1, the top.
			float newNormalizedPositionV = (totalScrollableSpace - itemPositionV + (scrollrect.viewport.rect.height / 2.0f)) / totalScrollableSpace;
			newNormalizedPositionV = Mathf.Clamp01(newNormalizedPositionV);

			return newNormalizedPositionV;
		}
	}
}
