/*
 * Registers this object's Text at wake-up so fever effects tint it like the rail.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class DynamicColoredTextFever : MonoBehaviour
{
	void Awake()
	{
		FeverModeEffects.AddTextToChangingColor(GetComponent<Text>());
	}
}
