/*
 * Registers this object's Image at wake-up so fever effects tint it like the rail.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class DynamicColoredImageFever : MonoBehaviour
{
	void Awake()
	{
		FeverModeEffects.AddImageToChangingColor(GetComponent<Image>());
	}
}
