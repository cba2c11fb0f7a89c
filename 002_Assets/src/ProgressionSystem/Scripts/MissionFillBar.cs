/*
 * Shows a fill bar with a current/max label, or completeText once current equals max. The fill is
 * clamped to 0..1, so overshoot shows as full.
 */
using System;
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using UnityEngine.UI;

public class MissionFillBar : MonoBehaviour
{
    [SerializeField] private Text _text;
    [SerializeField] private Image _filling;

    public void SetFill(int current, int max, string completeText = null)
    {
        float fill = (float)current / max;

        _text.text = (fill == 1f && completeText != null) ? completeText : String.Format("{0}/{1}", current, max);
        _filling.fillAmount = Mathf.Clamp01(fill);
    }
}
