/*
 * Looks up a rarity's display colour in a table set in the inspector, and maps a rarity to its
 * localization key.
 */
using System;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
	/// <summary>
	/// The colour and the localized name of each rarity.
	/// </summary>
	public class RarityManager : SingletonMB<RarityManager>
	{
		[Serializable]
		public struct RarityColor
		{
			public SkinRarity rarity;
			public Color color;
		}

		[SerializeField]
		private RarityColor[] _rarityColors = new RarityColor[0];

		/// <summary>
		/// The first table entry for the rarity wins; a rarity with no entry, or an empty table,
		/// gives white.
		/// </summary>
		public Color GetRarityColor(SkinRarity rarity)
		{
			foreach (RarityColor rarityColor in _rarityColors)
			{
				if (rarityColor.rarity == rarity)
				{
					return rarityColor.color;
				}
			}

			return Color.white;
		}

		/// <summary>
		/// A rarity with no case of its own, such as Default, gets the default key.
		/// </summary>
		public LocalizationKey GetRarityLocalizationKey(SkinRarity rarity)
		{
			switch (rarity)
			{
				case SkinRarity.Common:
					return LocalizationKey._1016_RARITY_SKIN_COMMON;
				case SkinRarity.Rare:
					return LocalizationKey._1017_RARITY_SKIN_RARE;
				case SkinRarity.Epic:
					return LocalizationKey.RARITY_SKIN_EPIC;
				case SkinRarity.Legendary:
					return LocalizationKey._1018_RARITY_SKIN_LEGENDARY;
				case SkinRarity.Secret:
					return LocalizationKey.RARITY_SKIN_SECRET;
				default:
					return LocalizationKey._1015_RARITY_SKIN_DEFAULT;
			}
		}
	}
}
