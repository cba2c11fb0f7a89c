/*
 * Reveals a newly unlocked skin: SetParameters stores the skin, and OnShow resets the reveal
 * visuals, makes that skin the selected one and calls ShowSkin. ShowSkin sets the sprite and plays
 * the unlock sound. For skins that report a rarity, it also shows the rarity label and color and
 * spawns the particle effect configured for that rarity. Spawned particles are tracked in a static
 * list shared by every instance, so each ShowSkin call removes effects left by any earlier one.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TORDATRA.TelbetorStarterKit;

public class SGSkinPopup : Popup
{
    /// <summary>
    /// Pairs a rarity with its particle prefab. ShowSkin uses the first entry whose rarity matches,
    /// so later entries with the same rarity are ignored.
    /// </summary>
    [System.Serializable]
    public class ParticulesPerRarity
    {
        [SerializeField]
        private SkinRarity _rarity;
        [SerializeField]
        protected GameObject _particulePrefab;

        public SkinRarity Rarity {
            get { return _rarity; }
        }

        public GameObject ParticulePrefab {
            get { return _particulePrefab; }
        }
    }

    [SerializeField]
    protected Image _image;

    [SerializeField]
    protected Image _rarityColor;
    [SerializeField]
    protected Mask _mask;
    [SerializeField]
    private Transform _parentParticules;
    [SerializeField]
    protected GameObject _gatcha;
    [SerializeField]
    private Image _gunBackground;
    [SerializeField]
    private GameObject _shareButton;
    [SerializeField]
    private SGSkinShareButton _sgSkinShareButton;

    [SerializeField]
    private List<ParticulesPerRarity> _rarityParticules;

    /// <summary>
    /// Particles stay alive after OnClose and are only destroyed at the start of the next ShowSkin.
    /// </summary>
    public static List<GameObject> _listParticulesInstanciated = new List<GameObject>();

    protected SkinData _skinToUnlock;

    public virtual void SetParameters(SkinData unlockedSkin)
    {
        _skinToUnlock = unlockedSkin;
    }

    protected override void OnShow()
    {

        SetUIElementsActive(true, true, true, false);

        _shareButton.SetActive(true);
        // The share button receives null when the skin is not an SGSkinData, since the cast uses
        // as.
        _sgSkinShareButton.SetParameters(_skinToUnlock as SGSkinData);

        Canvas.ForceUpdateCanvases();

        LocalizationManager.instance.SetStringToText(LocalizationKey._1028_NEW_GUN_TITLE, _titleTextUI);
        LocalizationManager.instance.SetStringToText(LocalizationKey._1029_NEW_GUN_BUTTON, _mainBtnText);

        _image.transform.parent.gameObject.SetActive(true);
        _image.color = new Color(1f, 1f, 1f, 1f);
        _gatcha.SetActive(true);
        _mask.enabled = false;
        _rarityColor.enabled = false;

        SkinManager.instance.SetSelectedSkin(_skinToUnlock);
        ShowSkin(_skinToUnlock);
    }

    protected virtual void ShowSkin(SkinData skin, bool withParticles = true)
    {
        foreach (var particles in _listParticulesInstanciated)
        {
            DestroyImmediate(particles);
        }
        _listParticulesInstanciated.Clear();
        
        var spinnySkin = skin as SGSkinData;
        _image.sprite = spinnySkin.sprite;

        SoundManager.instance.PlaySfx("unlock");

        if (skin is IRarityClassifiable rarityClassifiableSkin) {
            var rarity = rarityClassifiableSkin.GetRarity();
            LocalizationManager.instance.SetStringToText(RarityManager.instance.GetRarityLocalizationKey(rarity), _contentTextUI);
            _contentTextUI.color = RarityManager.instance.GetRarityColor(rarity);
            // The gun background takes the same rarity color as the label.
            _gunBackground.color = _contentTextUI.color;

            if (withParticles)
            {
                foreach (var particlesPerRarity in _rarityParticules)
                {
                    if (particlesPerRarity != null && particlesPerRarity.Rarity == rarity)
                    {
                        var particles = Instantiate(particlesPerRarity.ParticulePrefab, _parentParticules);
                        if (particles != null)
                        {
                            particles.transform.localPosition = Vector3.zero;
                        }
                        _listParticulesInstanciated.Add(particles);
                        break;
                    }
                }
            }
        }
        else {
            // Skins without a rarity get an empty label and no particles.
            _contentTextUI.text = string.Empty;
        }
       
        _gunBackground.gameObject.SetActive(true);
    }

    public override void OnClose()
    {
        _contentTextUI.color = Color.black;
        _gunBackground.gameObject.SetActive(false);
        _shareButton.SetActive(false);
    }
}
