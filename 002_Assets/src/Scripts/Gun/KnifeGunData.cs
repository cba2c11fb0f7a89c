/*
 * Knife gun data that reacts to every static Gun.onFire event while it is active. Each shot starts
 * a cooldown coroutine that tells the parent Gun to block firing. For skins with no special knife
 * type, it also hides the sprite and fades it back in. After 0.2 seconds it lifts the block again.
 * The popup events keep a flag so that, while the premium popup is open, only the copy under
 * "GunUI" reacts. OnDisable restores full alpha and lifts the block if a cooldown was cut short.
 */
using System.Collections;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

public class KnifeGunData : GunData
{
    private Gun _gun;
    private SpriteRenderer _spriteRenderer;
    private bool _isPremiumPopupOpen;

    Coroutine _routineShoot;


    private void Awake() 
    {
        // The Gun is looked up in the parents once, so a knife moved under another gun later keeps
        // talking to the first one.
        _gun = transform.GetComponentInParent<Gun>();
        _spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        Gun.onFire += OnFire;
        SGPremiumSkinTestPopup.onShow += OnShowPopup;
        SGPremiumSkinTestPopup.onClose += OnClosePopup;
    }

    private void OnDestroy()
    {
        Gun.onFire -= OnFire;
        SGPremiumSkinTestPopup.onShow -= OnShowPopup;
        SGPremiumSkinTestPopup.onClose -= OnClosePopup;
    }

    private void OnDisable()
    {
        // Unity stops coroutines when the object is disabled. Without this cleanup, an interrupted
        // cooldown would leave the sprite transparent and the gun blocked.
        if (_routineShoot == null)
            return;
        _routineShoot = null;
        Color color = _spriteRenderer.color;
        color.a = 1;
        _spriteRenderer.color = color;
        _gun.specificGunCooldown(false);
    }

    private void OnFire() 

    {
        if(!gameObject.activeInHierarchy)
            return;
        // onFire is static, so every knife instance hears each shot. While the popup is open, only
        // the one whose parent is named "GunUI" goes on.
        if(_isPremiumPopupOpen && transform.parent.name != "GunUI")
            return;
        // A new shot cancels the running cooldown so two coroutines never write the alpha at once;
        // the new run calls specificGunCooldown(true) again.
        if(_routineShoot != null)
            StopCoroutine(_routineShoot);
        _routineShoot = StartCoroutine(OnFireCooldown(0.2f, 0.5f, 0.2f));
    }

    private void OnShowPopup(Vector3 pos)
    {
        _isPremiumPopupOpen = true;
    }

    private void OnClosePopup()
    {
        _isPremiumPopupOpen = false;
    }

    private IEnumerator OnFireCooldown(float durationAlpha0, float durationAlpha, float durationStopShooting) 
    {
        bool alphaSetted = false;
        bool stopShootingSetted = false;
        Color initialColor = _spriteRenderer.color;
        initialColor.a = 1;

        _gun.specificGunCooldown(true);

        SGSkinData.SuperSpecialKnifeType specialType = _gun.selectedSkinData.specialKnifeType;

        bool shouldChangeAlpha = specialType == SGSkinData.SuperSpecialKnifeType.NONE;

        // Special knife types skip the fade, but the loop below still runs until max before it
        // clears _routineShoot.
        if(!shouldChangeAlpha) {
            alphaSetted = true;
        }
        else {
            _spriteRenderer.color = new Color(initialColor.r, initialColor.g, initialColor.b, 0);
        }

        float t = 0;
        // durationAlpha becomes the absolute end time of the fade. With the values from OnFire,
        // 0.5 + 0.2 = 0.7, so max = Max(0.7, 0.2) = 0.7 seconds.
        durationAlpha += durationAlpha0;


        float max = Mathf.Max(durationAlpha, durationStopShooting);
        while(t < max) {
            t += Time.deltaTime;
            if(!alphaSetted) {
                if(t < durationAlpha0) {
                    _spriteRenderer.color = new Color(initialColor.r, initialColor.g, initialColor.b, 0);
                }
                else {
                    // The alpha is t over the whole 0.7 seconds, not over the fade part alone. At
                    // t = 0.2 it jumps from 0 to about 0.29, then rises to 1 at 0.7, where it
                    // snaps to the opaque colour.
                    _spriteRenderer.color = new Color(initialColor.r, initialColor.g, initialColor.b, t/durationAlpha);
                    if(t > durationAlpha) {
                        _spriteRenderer.color = initialColor;
                        alphaSetted = true;
                    }
                }
            }
            // Firing is unblocked once t passes 0.2 seconds, well before the fade has finished.
            if(!stopShootingSetted && t > durationStopShooting) {
                stopShootingSetted = true;
                _gun.specificGunCooldown(false);
            }
            yield return null;
        }
        _routineShoot = null;
    }
}
