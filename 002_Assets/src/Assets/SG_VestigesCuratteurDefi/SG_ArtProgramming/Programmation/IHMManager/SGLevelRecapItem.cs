/*
 * Fills one level recap row with a level number, badge and gun sprites, and a tint color for its
 * mask image; SetParameters overwrites all four on every call.
 */
using UnityEngine;
using UnityEngine.UI;

public class SGLevelRecapItem : MonoBehaviour
{
    [SerializeField]
    private Text _levelNumber = null;

    [SerializeField]
    private Image _badgeImg = null;

    [SerializeField]
    private Image _gunImg = null;

    [SerializeField]
    private Image _maskColor = null;

    public void SetParameters(int levelNumber, Sprite badgeSprite, Sprite gunSprite, Color col)
    {
        _levelNumber.text = levelNumber.ToString();
        _badgeImg.sprite = badgeSprite;
        _gunImg.sprite = gunSprite;
        _maskColor.color = col;
    }
}
