/*
 * Drives fever visuals: camera shake, screen flash, lightning particles, and a tint on the
 * background camera, the track sprite and registered UI. Each streak increase raises feverLevel
 * and recomputes target intensities from how far the level exceeds the mode's entry cap. Every
 * unpaused frame, ApplyFever fades those targets toward zero as time since the last streak grows.
 * A streak end restores the original colors, stops particles and flash, and zeroes the level. The
 * background camera and track renderer are found lazily, and their original colors are captured on
 * that first lookup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;


public class FeverModeEffects : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem[] lightningsParticleSystems = null;

    [SerializeField]
    private Color _finalCameraColor = new Color(0.2f, 0.2f, 0.2f, 1f);
    
    [SerializeField]
    private Color _finalRailColor = new Color(0f, 0f, 0f, 1f);

    private Transform _cameraTransform;
    private Vector3 _initalCameraPosition;
    private float _shakeAmount = 0f;
    private bool _shouldShake = false;
    private bool _shakingCoroutineOn = false;
    [SerializeField]
    private AnimationCurve _shakingCurve = null;
    private Material _backgroundMaskMaterial;

    /// <summary>
    /// The lists are static so UI components can register in Awake whatever the instance order;
    /// destroyed entries are pruned during recolor.
    /// </summary>
    private static List<Text> _textsToChangeColor = new List<Text>();
    private static List<Image> _imagesToChangeColor = new List<Image>();

    private FlashScreen _flashScreen;

    private SpinnyGunMode _spinnyGunMode;


    private Camera _cameraBackground;

    /// <summary>
    /// Holds the last tint applied, so UI registering mid-fever takes the current color at once.
    /// </summary>
    private static Color curentLerpedColor;

    private Color _originalCameraColor;
    
    private Color _originalRailColor;

    private SpriteRenderer _track;

    private bool _isPaused;
    void Start()
    {
        // Widens the x scale to the screen aspect. For example, y 10 on a 1920x1080 screen gives x
        // ≈ 17.8.
        Vector3 localScale = this.transform.localScale;
        localScale.x = localScale.y * Screen.width / Screen.height;
        this.transform.localScale = localScale;

        _cameraTransform = Camera.main.transform;
        // This is the rest position that the shake offsets from and returns to.
        _initalCameraPosition = _cameraTransform.localPosition;
       
        FeverManager.onStreakIncreased += OnEnterFieverMode;
        FeverManager.onStreakEnded += OnExitFieverMode;
        SpinnyGunMode.onContinue += OnContinue;
       
        
        _spinnyGunMode = MainProcess.instance.GetMode<SpinnyGunMode>();

    }

    /// <summary>
    /// The events are static, so without unsubscribing they would keep calling this destroyed
    /// instance.
    /// </summary>
    private void OnDestroy()
    {
        FeverManager.onStreakIncreased -= OnEnterFieverMode;
        FeverManager.onStreakEnded -= OnExitFieverMode;
        SpinnyGunMode.onContinue -= OnContinue;
    }

    public static void AddTextToChangingColor(Text text)
    {
        _textsToChangeColor.Add(text);

        text.color = new Color(curentLerpedColor.r, curentLerpedColor.g, curentLerpedColor.b, text.color.a);
    } 
    
    public static void AddImageToChangingColor(Image image)
    {
        _imagesToChangeColor.Add(image);

        image.color = new Color(curentLerpedColor.r, curentLerpedColor.g, curentLerpedColor.b, image.color.a);
    }

    /// <summary>
    /// An alpha of 0 gives the original rail color and 1 gives the final color; each target keeps
    /// its own alpha channel.
    /// </summary>
    private void ApplyColorsLikeRail(float alphaTrackTmp)
    {
        curentLerpedColor = Color.Lerp(_originalRailColor, _finalRailColor, alphaTrackTmp);
        if (_track!=null)
        {
            _track.color = new Color(curentLerpedColor.r, curentLerpedColor.g, curentLerpedColor.b, _track.color.a);
        }
        
        // Iterating backward lets RemoveAt drop destroyed entries, which compare equal to null,
        // without skipping the next one.
        for (int j = _textsToChangeColor.Count - 1; j >= 0; j--)
        {
            if (_textsToChangeColor[j] != null)
            {
                _textsToChangeColor[j].color = new Color(curentLerpedColor.r, curentLerpedColor.g, curentLerpedColor.b, _textsToChangeColor[j].color.a);
            }
            else
            {
                _textsToChangeColor.RemoveAt(j);
            }

        }
        
        for (int j = _imagesToChangeColor.Count - 1; j >= 0; j--)
        {
            if (_imagesToChangeColor[j] != null)
            {
                _imagesToChangeColor[j].color = new Color(curentLerpedColor.r, curentLerpedColor.g, curentLerpedColor.b, _imagesToChangeColor[j].color.a);
            }
            else
            {
                _imagesToChangeColor.RemoveAt(j);
            }

        }
    }
    
    
    private float feverLevel = 0;

    private float alphaBackground;
    private float alphaTrack;
    private float lifeTimeSparks;
    private void ApplyFever()
    {
        float timeSinceLastStreakIncrease = FeverManager.instance.GetTimeSinceLastStreakIncreased();
        
        // The level decays by half a unit per second and clamps at 1, and reaching 1 stops the
        // shake. For example, level 3 reaches 1 after 4 s.
        if (feverLevel != 1)
        {
            feverLevel -= (Time.deltaTime / 2);

            if (feverLevel <= 1)
            {
                feverLevel = 1;
                _shouldShake = false;
            }
        }
        
        // Mathf.Lerp clamps t, so the tint fades linearly over timeStreak seconds and then stays
        // at 0. For example, alphaTrack 1 at half that time gives 0.5.
        float alphaTrackTmp = Mathf.Lerp(alphaTrack, 0, timeSinceLastStreakIncrease);
        
        if (_cameraBackground != null)
        {
            _cameraBackground.backgroundColor = Color.Lerp(_originalCameraColor, _finalCameraColor, alphaTrackTmp);
        }
        
        ApplyColorsLikeRail(alphaTrackTmp);

        float alphaLifeTimeSparks = Mathf.Lerp(lifeTimeSparks, 0, timeSinceLastStreakIncrease);
       
        // Sparks keep playing with the faded lifetime and stop once it reaches zero.
        if (alphaLifeTimeSparks > 0)
        {
            foreach (var lightningsParticleSystem in lightningsParticleSystems)
            {
                ParticleSystem.MainModule psmain = lightningsParticleSystem.main;
                psmain.startLifetime = alphaLifeTimeSparks;
                
                if(!lightningsParticleSystem.isPlaying)
                    lightningsParticleSystem.Play();
            }
        }
        else
        {
            foreach (var lightningsParticleSystem in lightningsParticleSystems)
            {
                if (lightningsParticleSystem.isPlaying)
                {
                    lightningsParticleSystem.Stop();
                }
            }
        }
    }
    
    // Update is called once per frame
    void Update()
    {
        // This lookup needs an object named "BackgroundCamera" in the scene.
        if (_cameraBackground == null)
        {
            _cameraBackground = GameObject.Find("BackgroundCamera").GetComponent<Camera>();
            _originalCameraColor = _cameraBackground.backgroundColor;
        } 
        
        if(_track==null)
        {
            _track = Track.track.GetComponentInChildren<SpriteRenderer>();
            _originalRailColor = _track.color;
        }

        // Level 0 means no fever is active. While paused, the current look stays frozen.
        if (feverLevel == 0 || FeverManager.instance.IsPaused())
        {
            return;
        }

	    ApplyFever();
	   

    }


    void OnEnterFieverMode(int fieverLevelArg)
    {
        feverLevel++;
        _shouldShake = true;

        // The curve input is the level above cap-1, over 6, clamped. For example, cap 3 and level
        // 5 give (5-2)/6 = 0.5, so the amount is curve(0.5)/28.
        _shakeAmount = _shakingCurve.Evaluate(Mathf.Clamp01((feverLevel-(_spinnyGunMode.fieverModeEnterCap - 1))/6))/28;

        if (_shakingCoroutineOn == false)
        {
            StartCoroutine(ShakeCoroutine());
        }

        if (_flashScreen == null)
        {
            _flashScreen = FindObjectOfType<FlashScreen>();
        }

        if (_flashScreen != null)
        {
            _flashScreen.ShouldFlash(true);
        }

        alphaBackground = Mathf.Lerp(0, 0.5f, (feverLevel - (_spinnyGunMode.fieverModeEnterCap - 1)) / (5));
        
        // The lifetime goes from 0.2 to 0.4 and hits 0.4 once (level-(cap-1))/4 reaches 0.5. For
        // example, cap 3 and level 3 give t 0.5, so 0.3; level 4 gives 0.4.
        lifeTimeSparks = Mathf.Lerp(0.2f, 0.4f, Mathf.Clamp01((feverLevel - (_spinnyGunMode.fieverModeEnterCap - 1)) / (4)) * 2);
        
        if (_cameraBackground == null)
        {
            _cameraBackground = GameObject.Find("BackgroundCamera").GetComponent<Camera>();
            _originalCameraColor = _cameraBackground.backgroundColor;
        } 
        
        if(_track==null)
        {
            _track = Track.track.GetComponentInChildren<SpriteRenderer>();
            _originalRailColor = _track.color;
        }
        
        // Same shape as the sparks: cap 3 and level 3 give 0.5, and level 4 or higher gives 1.
        alphaTrack = Mathf.Lerp(0, 1, Mathf.Clamp01((feverLevel - (_spinnyGunMode.fieverModeEnterCap - 1)) / (4)) * 2);
        // Applying at once makes the new intensity show this frame instead of waiting for Update.
        ApplyFever();
    }

    void OnExitFieverMode()
    {
        _shouldShake = false;

        if (_flashScreen == null)
        {
            _flashScreen = FindObjectOfType<FlashScreen>();
        }

        if (_flashScreen != null)
        {
            _flashScreen.ShouldFlash(false);
        }
        
        foreach(var lightningsParticleSystem in lightningsParticleSystems)
        {
            lightningsParticleSystem.Stop();
        }
        
        
        
        if (_cameraBackground == null)
        {
            _cameraBackground = GameObject.Find("BackgroundCamera").GetComponent<Camera>();
            _originalCameraColor = _cameraBackground.backgroundColor;
        } 
        
        // The background snaps back to its captured color instead of fading.
        _cameraBackground.backgroundColor = _originalCameraColor;


        if (_track == null)
        {
            _track = Track.track.GetComponentInChildren<SpriteRenderer>();
            _originalRailColor = _track.color;
        }

        ApplyColorsLikeRail(0);
        
        lifeTimeSparks = 0;
        // Level 0 makes Update skip ApplyFever until the next streak.
        feverLevel = 0;
    }
    
    
    private IEnumerator ShakeCoroutine()
    {
        _shakingCoroutineOn = true;
        // The loop ends when shaking stops or the game pauses, then restores the camera;
        // OnContinue restarts it if shake is still wanted.
        while (_shouldShake && !FeverManager.instance.IsPaused())
        {
           
            // The Vector2 converts with z 0, so the offset lies in the x/y plane within a radius
            // of _shakeAmount.
            Vector3 random = Random.insideUnitCircle;
            _cameraTransform.localPosition = _initalCameraPosition + random * _shakeAmount;
            yield return null;
        }
        _cameraTransform.localPosition = _initalCameraPosition;
        _shakingCoroutineOn = false;
    }

    void OnContinue()
    {
        if (_shouldShake && _shakingCoroutineOn == false)
        {
            StartCoroutine(ShakeCoroutine());
        }
    }
}
