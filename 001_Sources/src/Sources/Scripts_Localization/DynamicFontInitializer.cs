/*
 * Has the font of each best-fit LocalizedText below this object, inactive ones included, rasterize
 * the characters of its localized string. It uses the text's maximum best-fit size and its style.
 * This runs on Awake when the flag is set, or whenever PreAllocate is called.
 */
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
	public class DynamicFontInitializer : MonoBehaviour
	{
		[SerializeField]
		private bool _preAllocateOnAwake;


		protected virtual void Awake()
		{
			if (_preAllocateOnAwake)
			{
				PreAllocate();
			}
		}

		public virtual void PreAllocate()
		{
			LocalizedText[] localizedTexts = GetComponentsInChildren<LocalizedText>(true);
			if (localizedTexts == null)
			{
				return;
			}

			foreach (LocalizedText localizedText in localizedTexts)
			{
				if (localizedText.resizeTextForBestFit)
				{
					localizedText.font.RequestCharactersInTexture(localizedText.GetLocalizedString(), localizedText.resizeTextMaxSize, localizedText.fontStyle);
				}
			}
		}
	}
}
