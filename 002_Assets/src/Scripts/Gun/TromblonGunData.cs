/*
 * Tromblon gun data that sets the Animator "Fire" trigger on each static Gun.onFire event. It does
 * this only while its object is active and, when the premium popup is open, only for the copy
 * whose parent is named "GunUI".
 */
using UnityEngine;

public class TromblonGunData : GunData
{
    [SerializeField] private Animator _animator;
    private bool _isPremiumPopupOpen;

    public void Awake()
    {
        Gun.onFire += OnFire;
        SGPremiumSkinTestPopup.onShow += OnShowPopup;
        SGPremiumSkinTestPopup.onClose += OnClosePopup;
    }

    public void OnDestroy()
    {
        Gun.onFire -= OnFire;
        SGPremiumSkinTestPopup.onShow -= OnShowPopup;
        SGPremiumSkinTestPopup.onClose -= OnClosePopup;
    }

    private void OnFire()
    {
        if(!gameObject.activeInHierarchy)
            return;
        if(_isPremiumPopupOpen && transform.parent.name != "GunUI")
            return;
        _animator.SetTrigger("Fire");
    }

    private void OnShowPopup(Vector3 pos)
    {
        _isPremiumPopupOpen = true;
    }

    private void OnClosePopup()
    {
        _isPremiumPopupOpen = false;
    }
}
