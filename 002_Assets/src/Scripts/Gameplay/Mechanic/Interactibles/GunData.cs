/*
 * Holds the tuning data and scene references for one gun prefab and exposes them through read-only
 * properties to Gun, which clones the prefab and reads them on every shot, reload and equip. These
 * cover the muzzle transform, normal and fever bullet prefabs, effect prefabs, fire and reload
 * clips, haptic entries, and the settings for ammo, fire rate, spread and recoil.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class GunData : MonoBehaviour
{
    [SerializeField] protected Transform _muzzle;
    [SerializeField] private Bullet _bullet;
    [SerializeField] private Bullet _feverBullet;
    [SerializeField] private GameObject _muzzleParticles;
    [SerializeField] private GameObject _feverMuzzleParticles;
    private ParticleSystem _feverParticle;
    /// <summary>
    /// Gun treats any value of 0 or below as unlimited, with no ammo check or decrement in Fire;
    /// Reload loads 0 for -1 and 1 for 0.
    /// </summary>
    [SerializeField] private int _capacity = 5; // Number of bullet that can be loaded - -1 = infinite.
    /// <summary>
    /// 0 or below fires one shot per press; above 0 fires repeatedly while held, 60 / rpm seconds
    /// apart.
    /// </summary>
    [SerializeField] private int _rpm = -1; // Fire actions per minute
    /// <summary>
    /// Angular impulse added to the gun on each shot; it also scales the vibration offset.
    /// </summary>
    [SerializeField] private float _fireForce = 50f;
    [SerializeField] private float _bulletForce = 15f;
    [SerializeField] public List<ParticleSystem> _additionnalFX = new List<ParticleSystem>();
    /// <summary>
    /// Full cone in degrees; above 0, each shot fires pellets bullets.
    /// </summary>
    [SerializeField] private float _spreadAngle;
    [SerializeField] private int _pellets = 1;
    [SerializeField] private float _angularDrag = 1f;
    /// <summary>
    /// Values saved under the former field name _sound still load into this field.
    /// </summary>
    [SerializeField][FormerlySerializedAs("_sound")] private AudioClip _fireSound;
    [SerializeField] private AudioClip _fireSoundStart;
    [SerializeField] private AudioClip _fireSoundLoop;
    [SerializeField] private AudioClip _fireSoundEnd;
    [SerializeField] private AudioClip _reloadSound;
    [SerializeField] private GunHaptic[] _taptics;
    /// <summary>
    /// False makes Gun reuse one muzzle effect instance, and true spawns one per shot; it also
    /// picks the vibration profile.
    /// </summary>
    [SerializeField] private bool _oneShotFX = true;
    [SerializeField] private bool _useBullets = true;
    [SerializeField] private bool _impactSoundOnShop = false;
    [SerializeField] private List<GunType> _thisGunType = new List<GunType>() { GunType.NONE };

    public int capacity { get { return _capacity; } }
    public int rpm { get { return _rpm; } }
    public float fireForce { get { return _fireForce; } }
    public virtual Transform muzzle { get { return _muzzle; } }
    public Bullet bullet { get { return _bullet; } }
    public Bullet feverBullet { get { return _feverBullet; } }
    public float bulletForce { get { return _bulletForce; } }
    public GameObject muzzleParticles { get { return _muzzleParticles; } }
    public GameObject feverMuzzleParticles { get { return _feverMuzzleParticles; } }
    public float spreadAngle { get { return _spreadAngle; } }
    public int pellets { get { return _pellets; } }
    public float angularDrag { get { return _angularDrag; } }
    public AudioClip fireSound { get { return _fireSound; } }
    public AudioClip fireSoundStart { get { return _fireSoundStart; } }
    public AudioClip fireSoundEnd { get { return _fireSoundEnd; } }
    public AudioClip fireSoundLoop { get { return _fireSoundLoop; } }
    public AudioClip reloadSound { get { return _reloadSound; } }
    public GunHaptic[] taptics { get { return _taptics; } }
    public bool oneShotFX { get { return _oneShotFX; } }
    public bool useBullets { get { return _useBullets; } }
    public bool impactSoundOnShop { get { return _impactSoundOnShop; } }
    public List<GunType> thisGunType { get { return _thisGunType; } }

    /// <summary>
    /// Looks up and caches the ParticleSystem on the fever muzzle object on first access, and stays
    /// null when there is none.
    /// </summary>
    public ParticleSystem feverParticle { 
        get
        {
            if (_feverParticle == null && feverMuzzleParticles != null)
            {
                _feverParticle = feverMuzzleParticles.GetComponent<ParticleSystem>();
            }
            return _feverParticle;
        } 
    }
    public virtual Sprite GetSprite()
    {
        // Searches inactive children too and takes the first SpriteRenderer found.
        return GetComponentInChildren<SpriteRenderer>(true).sprite;
    }
}
