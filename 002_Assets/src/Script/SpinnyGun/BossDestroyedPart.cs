/*
 * Holds the sprite renderer for one broken boss part and sets its sprite.
 */
using UnityEngine;

public class BossDestroyedPart : MonoBehaviour
{
    [SerializeField] private SpriteRenderer _renderer;
    public void SetSprite(Sprite sprite)
    {
        _renderer.sprite = sprite;
    }

    public SpriteRenderer GetSpriteRenderer()
    {
        return _renderer;
    }
}
