using System;
using System.Collections.Generic;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
	/// <summary>
	/// Owns the skins, sorted by category (e.g. "Gun") and by pool inside a category.
	/// Keeps which skins are unlocked and which skin is selected in each category (PlayerPrefs).
	/// The default skin of a category is always unlocked and is selected until another one is.
	/// </summary>
	public class SkinManager : SingletonMB<SkinManager>
	{
		#region Types

		[Serializable]
		public struct SkinPool
		{
			public string name;
			public SkinData[] skins;
		}

		[Serializable]
		public struct SkinCategory
		{
			public string name;
			public SkinData defaultSkin;
			public SkinPool[] pools;
		}

		public delegate void OnSkinUnlocked(SkinData unlockedSkin, bool isGacha);

		#endregion

		#region Fields

		const string SELECTED_KEY_PREFIX = "selected_skin_";

		public static event Action<SkinData, string> onSkinSelected;
		public static event OnSkinUnlocked onSkinUnlocked;
		public static event Action<SkinData> onSkinLocked;

		[SerializeField]
		private SkinCategory[] _categories = new SkinCategory[0];

		#endregion

		protected override void OnAwake()
		{
			foreach (SkinCategory category in _categories)
			{
				category.defaultSkin.isUnlocked = true;
			}
		}

		#region Queries

		public SkinData[] GetSkins(string poolName)
		{
			foreach (SkinCategory category in _categories)
			{
				foreach (SkinPool pool in category.pools)
				{
					if (pool.name == poolName)
					{
						return pool.skins;
					}
				}
			}

			return new SkinData[0];
		}

		public SkinData GetSelectedSkin(string category)
		{
			SkinCategory skinCategory = GetCategory(category);
			string selectedId = PlayerPrefs.GetString(SELECTED_KEY_PREFIX + category, string.Empty);

			foreach (SkinPool pool in skinCategory.pools)
			{
				foreach (SkinData skin in pool.skins)
				{
					if (skin.id == selectedId && skin.isUnlocked)
					{
						return skin;
					}
				}
			}

			return skinCategory.defaultSkin;
		}

		public bool IsDefault(SkinData skin)
		{
			foreach (SkinCategory category in _categories)
			{
				if (category.defaultSkin == skin)
				{
					return true;
				}
			}

			return false;
		}

		public int GetAllUnlockedSkinsCount()
		{
			var unlockedSkins = new HashSet<SkinData>();

			foreach (SkinCategory category in _categories)
			{
				foreach (SkinPool pool in category.pools)
				{
					foreach (SkinData skin in pool.skins)
					{
						if (skin.isUnlocked)
						{
							unlockedSkins.Add(skin);
						}
					}
				}
			}

			return unlockedSkins.Count;
		}

		#endregion

		#region Selection and unlocking

		/// <summary>
		/// Selects the skin in its category. Only an unlocked skin is kept as the selection:
		/// a locked one is shown (onSkinSelected) without being kept.
		/// </summary>
		public void SetSelectedSkin(SkinData skin)
		{
			string category = GetCategoryOf(skin).name;

			if (skin.isUnlocked)
			{
				PlayerPrefs.SetString(SELECTED_KEY_PREFIX + category, skin.id);
				PlayerPrefs.Save();
			}

			if (onSkinSelected != null)
			{
				onSkinSelected(skin, category);
			}
		}

		public void UnlockSkin(SkinData skin, bool isGacha)
		{
			skin.isUnlocked = true;
			PlayerPrefs.Save();

			if (onSkinUnlocked != null)
			{
				onSkinUnlocked(skin, isGacha);
			}
		}

		/// <summary>
		/// Locks the skin again; if it was the selected one, its category goes back to its default skin.
		/// </summary>
		public void LockSkin(SkinData skin)
		{
			SkinCategory category = GetCategoryOf(skin);
			bool wasSelected = GetSelectedSkin(category.name) == skin;

			skin.isUnlocked = false;
			PlayerPrefs.Save();

			if (onSkinLocked != null)
			{
				onSkinLocked(skin);
			}

			if (wasSelected)
			{
				SetSelectedSkin(category.defaultSkin);
			}
		}

		public void UnlockAll()
		{
			foreach (SkinCategory category in _categories)
			{
				foreach (SkinPool pool in category.pools)
				{
					foreach (SkinData skin in pool.skins)
					{
						if (!skin.isUnlocked)
						{
							UnlockSkin(skin, false);
						}
					}
				}
			}
		}

		/// <summary>
		/// The skins a gacha shows while it rolls: <paramref name="ticks"/> skins of the unlocked skin's pool,
		/// the last one being the unlocked skin. <paramref name="cache"/> is filled with the pool's skins.
		/// </summary>
		public IEnumerator<SkinData> RollGacha(SkinData unlockedSkin, int ticks, List<SkinData> cache)
		{
			cache.Clear();
			cache.AddRange(GetPoolOf(unlockedSkin).skins);

			int index = -1;

			for (int i = 1; i < ticks; i++)
			{
				int next = UnityEngine.Random.Range(0, cache.Count);

				if (next == index && cache.Count > 1)
				{
					next = (next + 1) % cache.Count;
				}

				index = next;

				yield return cache[index];
			}

			yield return unlockedSkin;
		}

		#endregion

		#region Lookups

		SkinCategory GetCategory(string name)
		{
			foreach (SkinCategory category in _categories)
			{
				if (category.name == name)
				{
					return category;
				}
			}

			throw new ArgumentException(string.Format("No skin category named '{0}'.", name));
		}

		SkinCategory GetCategoryOf(SkinData skin)
		{
			foreach (SkinCategory category in _categories)
			{
				if (category.defaultSkin == skin)
				{
					return category;
				}

				foreach (SkinPool pool in category.pools)
				{
					if (Array.IndexOf(pool.skins, skin) >= 0)
					{
						return category;
					}
				}
			}

			throw new ArgumentException(string.Format("The skin '{0}' is in no category.", skin.id));
		}

		SkinPool GetPoolOf(SkinData skin)
		{
			foreach (SkinCategory category in _categories)
			{
				foreach (SkinPool pool in category.pools)
				{
					if (Array.IndexOf(pool.skins, skin) >= 0)
					{
						return pool;
					}
				}
			}

			throw new ArgumentException(string.Format("The skin '{0}' is in no pool.", skin.id));
		}

		#endregion
	}
}
