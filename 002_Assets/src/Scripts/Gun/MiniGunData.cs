/*
 * Minigun data that plays the Animator "Shoot" state while shots keep coming. The first static
 * Gun.onFire starts a 0.25-second countdown. Each later shot resets the timer, so the animation
 * stops 0.25 seconds after the last shot. Shots can come out of any of several muzzles picked at
 * random, and the popup flag limits reactions to the "GunUI" copy while the premium popup is open.
 */
using System.Collections;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

public class MiniGunData : GunData
{
    [SerializeField] private Transform[] _firingMuzzles;
    [SerializeField] private Sprite _completeGunSprite;
    [SerializeField] private Animator _animator;

    private bool _isFiring;
    private float _t;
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

    private void OnDisable()
    {
        // Disabling stops the coroutine before it can clear _isFiring, so the flag is reset here
        // to let the next shot start a new countdown.
        _isFiring = false;
    }

    public override Sprite GetSprite()
    {
        return _completeGunSprite;
    }

    public override Transform muzzle
    {
        get
        {
            // Only a null array falls back to the base muzzle. An assigned array must hold at
            // least one entry, because Random.Range(0, 0) returns 0.
            if (_firingMuzzles == null)
                return _muzzle;

            // The integer Random.Range excludes its upper bound, so each muzzle in the array is
            // equally likely.
            var index = Random.Range(0, _firingMuzzles.Length);
            return _firingMuzzles[index];
        }
    }

    private void OnFire()
    {
        if(_isPremiumPopupOpen && transform.parent.name != "GunUI")
            return;
        if (!gameObject.activeInHierarchy)
            return;

        if (!_isFiring)
        {
            _isFiring = true;
            StartCoroutine(FireCooldown(0.25f));
        }
        else
        {
            // Resetting the shared timer keeps the running coroutine alive. Shots 0.1 seconds
            // apart never let _t reach 0.25, so "Shoot" stays true.
            _t = 0;
        }
    }

    private IEnumerator FireCooldown(float duration)
    {
        _animator.SetBool("Shoot", true);
        _t = 0;

        while (_t < duration)
        {
            _t += Time.deltaTime;
            yield return null;
        }

        _animator.SetBool("Shoot", false);
        _isFiring = false;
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
