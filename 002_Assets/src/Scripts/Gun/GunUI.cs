/*
 * A Gun variant shown inside the premium skin test popup. Awake caches physics and transform
 * state, equips the selected gun skin, moves the whole gun onto the "GunUI" layer, subscribes to
 * skin and popup events, and then hides the object. The popup's show event reactivates and places
 * it, and the popup's fire events are routed to the base shot and stop logic. Every bullet and
 * muzzle effect it spawns is moved onto the "GunUI" layer and sorting layer so that it renders
 * with the popup.
 */
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

public class GunUI : Gun
{
    private void Awake()
    {
        _rigidbody = GetComponent<Rigidbody2D>();
        _initialRotation = transform.localRotation;
        _initialPositionGun = transform.position;
        // The selected "Gun" skin must be an SGSkinData. Otherwise the as cast yields null, and
        // reading gunData on the next line throws.
        selectedSkinData = SkinManager.instance.GetSelectedSkin("Gun") as SGSkinData;
        EquipGun(selectedSkinData.gunData, false);
        SetLayerGunUI();
        SkinManager.onSkinSelected += OnGunSelected;
        SGPremiumSkinTestPopup.onShow += OnShowPopup;
        SGPremiumSkinTestPopup.onFire += OnFire;
        SGPremiumSkinTestPopup.onFireStop += OnFireStop;
        // Subscriptions are made before the object is deactivated, so the popup's onShow can still
        // reach this inactive object and turn it back on.
        gameObject.SetActive(false);
    }

    private void SetLayerGunUI()
    {
        // includeInactive is true, so child parts that are hidden now are still on the GunUI layer
        // when they are shown later.
        var transforms = _currentGun.GetComponentsInChildren<Transform>(true);
        foreach (var tr in transforms)
        {
            tr.gameObject.layer = LayerMask.NameToLayer("GunUI");
        }
    }

    private void OnDestroy()
    {
        SkinManager.onSkinSelected -= OnGunSelected;
        SGPremiumSkinTestPopup.onShow -= OnShowPopup;
        SGPremiumSkinTestPopup.onFire -= OnFire;
        SGPremiumSkinTestPopup.onFireStop -= OnFireStop;
    }

    protected override void OnGunSelected(SkinData selectedSkin, string skinCategory)
    {
        base.OnGunSelected(selectedSkin, skinCategory);
        // The base handler equips a new gun model with its own layers, so the GunUI layer has to
        // be reapplied afterwards.
        SetLayerGunUI();
    }

    private void OnShowPopup(Vector3 pos)
    {
        gameObject.SetActive(true);
        transform.position = pos;
        // Also overwrites the cached initial position, so any later reset to it returns the gun to
        // the popup location instead of its Awake position.
        _initialPositionGun = pos;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    private void OnFire()
    {
        OverrideGunShot();
    }

    public void OnFireStop()
    {
        StopFiring();
    }

    protected override Bullet LaunchBullet(Bullet bulletPrefab, Vector3 position,
        Quaternion direction, Bullet.Shell shell, bool ammoLogic)
    {
        var bullet = base.LaunchBullet(bulletPrefab, position, direction, shell, ammoLogic);
        // A pooled bullet keeps the SortingGroup it was given earlier, so one is added only if
        // missing. PoolingManager.DestroyBullet puts its sorting layer back to "Default" when the
        // bullet is released.
        if (bullet.gameObject.GetComponent<UnityEngine.Rendering.SortingGroup>() == null)
        {
            bullet.gameObject.AddComponent<UnityEngine.Rendering.SortingGroup>();
        }

        bullet.gameObject.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingLayerName = "GunUI";

        // This lookup leaves out inactive children, so any child that is inactive at this point
        // keeps its old layer.
        var transforms = bullet.GetComponentsInChildren<Transform>();
        foreach (var tr in transforms)
        {
            tr.gameObject.layer = LayerMask.NameToLayer("GunUI");
        }

        return bullet;
    }

    protected override GameObject InstantiateMuzzleParticules(GameObject particlePrefab)
    {
        var particles = base.InstantiateMuzzleParticules(particlePrefab);
        var transforms = particles.GetComponentsInChildren<Transform>();
        foreach (var tr in transforms)
        {
            tr.gameObject.layer = LayerMask.NameToLayer("GunUI");
        }

        return particles;

    }
}
