/*
 * A bow gun's visual. It plays a Fire animation on each shot and swaps the arrow sprite and scale
 * on entering and leaving fever mode. It subscribes to static events in Awake and removes the same
 * handlers in OnDestroy, so a destroyed bow is no longer called.
 */
using UnityEngine;

public class BowGunData : GunData
{
    [SerializeField] private Sprite _completeGunSprite;
    [SerializeField] private Animator _animator;

    [SerializeField] private Sprite _normalArrowSprite;
    [SerializeField] private Sprite _feverModeArrowSprite;
    [SerializeField] private SpriteRenderer _bowArrow;

    private bool _isPremiumPopupOpen = false;
    bool _isAdaptedToFieverMode = false;

    public void Awake()
    {
        Gun.onFire += OnFire;
        SGPremiumSkinTestPopup.onShow += OnShowPopup;
        SGPremiumSkinTestPopup.onClose += OnClosePopup;
        SpinnyGunMode.onEnterFieverMode += OnEnterFieverMode;
        SpinnyGunMode.onExitFieverMode += OnExitFieverMode;
    }

    public void OnDestroy()
    {
        Gun.onFire -= OnFire;
        SGPremiumSkinTestPopup.onShow -= OnShowPopup;
        SGPremiumSkinTestPopup.onClose -= OnClosePopup;
        SpinnyGunMode.onEnterFieverMode -= OnEnterFieverMode;
        SpinnyGunMode.onExitFieverMode -= OnExitFieverMode;
    }

    public override Sprite GetSprite()
    {
        return _completeGunSprite;
    }

    private void OnFire()
    {
        // While the premium popup is open, only a bow whose parent is named "GunUI" animates;
        // inactive bows never do.
        if (_isPremiumPopupOpen && gameObject.transform.parent.name != "GunUI") 
            return;

        if (this.gameObject.activeInHierarchy)
        {
            _animator.SetTrigger("Fire");
        }
    }

    private void OnShowPopup(Vector3 pos)
    {
        _isPremiumPopupOpen = true;
    }

    private void OnClosePopup()
    {
        _isPremiumPopupOpen = false;
    }

    private void OnEnterFieverMode(int _currentFieverCount)
    {
        // Reacts only from fever count 4 upward, and only once until OnExitFieverMode resets the
        // flag.
        if (!_isAdaptedToFieverMode && _currentFieverCount >= 4)
        {
            _bowArrow.sprite = _feverModeArrowSprite;
            _isAdaptedToFieverMode = true;
            _bowArrow.transform.localScale = new Vector3(1.08f, 0.875f, 1);
        }
    }

    private void OnExitFieverMode(int _currentFieverCount)
    {
        // Restores the normal sprite and scale, but only if fever mode had changed them.
        if (_isAdaptedToFieverMode)
        {
            _bowArrow.sprite = _normalArrowSprite;
            _bowArrow.transform.localScale = new Vector3(0.585f, 0.83f, 1);
            _isAdaptedToFieverMode = false;
        }
    }
}
