/*
 * Drives one life icon's animator and keeps it in step with the player's skin. DestroyLife fires
 * the destroy trigger and marks the life as destroying. OnDestroyEnd clears that mark and hides
 * the object. ResetLife reactivates the object and fires the reset trigger only if a destroy was
 * under way. Every entry point first reruns Init, which caches the Animator and sets the icon to a
 * gun or knife sprite from the player's selected skin.
 */
using UnityEngine;
using UnityEngine.UI;

public class LifeAnimatorHandler : MonoBehaviour
{
    private Animator _animatorLife;
    /// <summary>
    /// True from DestroyLife until OnDestroyEnd or ResetLife; it decides whether ResetLife must
    /// play the reset animation.
    /// </summary>
    private bool _isDestroying = false;
    [SerializeField] private string _triggerDestroy = "Destroy";
    [SerializeField] private string _triggerReset = "Reset";
    [SerializeField] private Sprite _spriteGun;
    [SerializeField] private Sprite _spriteKnife;
    [SerializeField] private Image _image;
    private Gun _gun;
    
    private void Awake()
    {
        Init();
    }

    void SkinBullets()
    {
        // The Gun lookup is cached, so the tagged Player object is searched only until a Gun is
        // found.
        if (_gun == null)
        {
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            if (player != null)
                _gun = player.GetComponent<Gun>();
        }

        if (_gun == null)
        {
            Debug.LogError("No gun");
            return;
        }

        var type = _gun.selectedSkinData.specialKnifeType;

        if (type == SGSkinData.SuperSpecialKnifeType.GUN)
        {
            _image.sprite = _spriteGun;
        }
        else
        {
            _image.sprite = _spriteKnife;
        }        
    }

    void Init()
    {
        if (_animatorLife == null)
        {
            _animatorLife = GetComponent<Animator>();
        }
        SkinBullets();
    }

    public void ResetLife()
    {
        if (!gameObject.activeSelf)
            gameObject.SetActive(true);

        Init();
        
        // Both triggers are cleared first so a trigger still queued from an earlier call cannot
        // fire after this one; this is skipped while the animator is inactive.
        if (_animatorLife.isActiveAndEnabled)
        {
            _animatorLife.ResetTrigger(_triggerReset);
            _animatorLife.ResetTrigger(_triggerDestroy);
        }
        
        // An intact life gets no reset trigger, so it does not replay the reset animation.
        if (_isDestroying && _animatorLife.isActiveAndEnabled)
        {
            _animatorLife.SetTrigger(_triggerReset);
        }
        _isDestroying = false;
    }

    public void DestroyLife()
    {
        Init();

        if (_animatorLife.isActiveAndEnabled)
        {
            _animatorLife.ResetTrigger(_triggerReset);
            _animatorLife.ResetTrigger(_triggerDestroy);
        }
        
        _isDestroying = true;

        if (_animatorLife.isActiveAndEnabled)
        {
            _animatorLife.SetTrigger(_triggerDestroy);
        }
    }

    public void OnDestroyEnd()
    {
        _isDestroying = false;
		if (gameObject.activeSelf)
		{
			gameObject.SetActive(false);
		}
    }
}
