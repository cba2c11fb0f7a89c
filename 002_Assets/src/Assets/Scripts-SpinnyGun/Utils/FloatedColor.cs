/*
 * Maps a number to a color from a list of threshold entries: either the color of the highest entry
 * at or below the number, or a blend between the nearest entries on each side.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SpinnyGun
{
	[Serializable]
	public class FloatedColor
	{
		[SerializeField]
		public float 	value = -1;
		[SerializeField]
		public Color 	color = Color.black;

		public static Color GetColorFromFloat(float value, List<FloatedColor> colors, bool shouldLerp)
		{
			if (colors == null || colors.Count == 0)
			{
				Debug.LogError("No colors");
				return Color.black;
			}

			// Step mode: the sentinel starts at Single.MinValue so any entry at or below value
			// beats it; if no entry qualifies, the sentinel's default black is returned.
			if (!shouldLerp)
			{
				//Want nearest value
				FloatedColor colorToUse = new FloatedColor();
				colorToUse.value = Single.MinValue;

				foreach (FloatedColor fc in colors)
				{
					if (fc.value <= value && fc.value > colorToUse.value)
					{
						colorToUse = fc;
					}
				}

				if (colorToUse != null)
				{
					return colorToUse.color;
				}
				Debug.LogError("Cant find " + value);
			}
			else
			{
				if (colors.Count < 2)
				{
					Debug.LogError("Not enough colors");
					return Color.black;
				}
				
				FloatedColor colorToUse_min = new FloatedColor();
				colorToUse_min.value = Single.MinValue;
				
				FloatedColor colorToUse_max = new FloatedColor();
				colorToUse_max.value = Single.MaxValue;

				foreach (FloatedColor fc in colors)
				{
					if (fc.value <= value && fc.value > colorToUse_min.value)
					{
						colorToUse_min = fc;
					}
					if (fc.value >= value && fc.value < colorToUse_max.value)
					{
						colorToUse_max = fc;
					}
				}

				if (colorToUse_min != null && colorToUse_max != null)
				{
					float ratio = 0;
					if (colorToUse_min.value != colorToUse_max.value)
					{
						// E.g. entries 0 and 10 with value 4 give ratio 4/10 = 0.4; an exact match
						// picks the same entry as min and max, so ratio stays 0.
						ratio = (value - colorToUse_min.value) / (colorToUse_max.value - colorToUse_min.value);
					}
					
					return Color.Lerp(colorToUse_min.color, colorToUse_max.color, ratio);
				}
				Debug.LogError("Cant find " + value);
			}

			return Color.black;
		}
	}
}
