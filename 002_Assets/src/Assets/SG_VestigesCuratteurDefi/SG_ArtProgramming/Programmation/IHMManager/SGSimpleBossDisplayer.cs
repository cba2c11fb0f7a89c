/*
 * Shows a boss in a menu slot in one of two ways. On the top slot it instantiates the boss prefab
 * and hides the flat sprite. Otherwise it shows the stage sprite, darkened with a rarity-tinted
 * mask and question marks until the boss is beaten. SetBoss does all setup, including sizing
 * sprites and keeping one life icon per boss hit point. SetEmote starts a short horizontal shake
 * that Update plays on whichever boss transform exists, and OnClick hands the stored boss data and
 * this transform to the callback given to SetBoss.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TORDATRA.TelbetorStarterKit
{
    public class SGSimpleBossDisplayer : MonoBehaviour
    {
        [SerializeField]
        private EmoteBoss bossEmote = null;
        [SerializeField]
        private Text _bossName = null;
        [SerializeField]
        private Image _bossImage = null;
        [SerializeField]
        public SpriteRenderer _bossSprite = null;
        [SerializeField]
        private Image _bossMask = null;
        [SerializeField]
        public SpriteRenderer _questionMarkSprite = null;
        [SerializeField]
        private Image _bossOneLifeImageTemplate = null;
        [SerializeField]
        private Transform _bossLifeImagesContainer = null;
        [SerializeField]
        private GameObject _questionMark = null;

        public BossStageDatas _thisbossData;

        private Action<BossStageDatas, Transform> _todoOnClick = null;

        [SerializeField]
        private Text _unlockSecretBossText = null;

        public GameObject bossInstantiated;
        /// <summary>
        /// Seconds of shake elapsed; a negative value means no shake has been started.
        /// </summary>
        private float timeShaking = -1f;
        [SerializeField]
        private float timeShakingMax = 0.3f;

        /// <summary>
        /// Divides the sine, so 20 gives a peak offset of 1/20 = 0.05 local units.
        /// </summary>
        [SerializeField]
        private float shakingAmplitude= 20f;
        [SerializeField]
        private float shakingSpeed = 100;

        /// <summary>
        /// Original alpha of every SpriteRenderer in the instantiated prefab, inactive ones
        /// included, rebuilt each time a new prefab is spawned.
        /// </summary>
        public Dictionary<SpriteRenderer, float> normalAlphaColorsSpritesBoss = new Dictionary<SpriteRenderer, float>();

        public void SetEmote()
        {
            if (bossEmote != null)
            {
                // Resetting to 0 replays the shake for timeShakingMax seconds, even if a shake is
                // already in progress.
                timeShaking = 0;
                bossEmote.TriggerEmoteBossList();
            }
        }

        public void DeactivateEmote()
        {
            if (bossEmote != null)
            {
                bossEmote.Deactivate();
            }
        }

        // Update is called once per frame
        void Update()
        {
            // The instantiated prefab takes priority over the flat sprite as the transform to
            // shake.
            Transform bossTransform = null;

            if(bossInstantiated != null)
            {
                bossTransform = bossInstantiated.transform;
            }
            else if(_bossSprite != null)
            {
                bossTransform = _bossSprite.transform;
            }

            if(bossTransform != null)
            {
                if (timeShaking < timeShakingMax && timeShaking >= 0)
                {
                    // With shakingSpeed 100 the sine completes about 16 cycles per second. Once
                    // timeShaking passes the limit it stays there, so the else branch recenters
                    // the transform once and then has nothing left to do.
                    bossTransform.localPosition = new Vector3(Mathf.Sin(Time.time * shakingSpeed)/shakingAmplitude, 0, 0);
                    timeShaking += Time.deltaTime;
                }
                else if (bossTransform.localPosition != Vector3.zero)
                {
                    bossTransform.localPosition = Vector3.zero;
                }
            }
        }

        public void SetColorsTransparent()
        {
            if (_bossImage != null)
            {
                // Alpha set to zero here survives later SetBoss calls, which keep the current
                // alpha for the sprite and the mask.
                _bossImage.color = new Color(1, 1, 1, 0);
            }
            if (_bossSprite != null)
            {
                _bossSprite.color = new Color(1, 1, 1, 0);
            }
            if (_bossMask != null)
            {
                _bossMask.color = new Color(1, 1, 1, 0);
            }
            if (_questionMarkSprite != null)
            {
                _questionMarkSprite.color = new Color(1, 1, 1, 0);
            }

            DeactivateEmote();
        }

        public void SetBoss(BossStageDatas boss, Action<BossStageDatas, Transform> onClick, bool isBossOnTop = false)
        {
            if(boss == null)
            {
                Debug.LogError("Null boss");
                return;
            }

            var bossStage = boss.stageBoss;

            if (bossStage == null)
            {
                Debug.LogError("Null bossStage");
                return;
            }

            // Compared before _thisbossData is reassigned below; the result decides whether the
            // top slot must respawn its prefab.
            var isDifferentBoss = (boss != _thisbossData);

            if (_bossName != null)
            {
                LocalizationManager.instance.SetStringToText(bossStage.bossNameKey, _bossName);
            }

            // Boss info is filled in lazily when the sprite or the hit points are still unset.
            if(bossStage.bossSprite == null || bossStage.bossHp == 0)
            {
                bossStage.UpdateBossInfo();
            }

            if (_bossImage != null)
            {
                _bossImage.sprite = bossStage.bossSprite;
            }

            if (_bossSprite != null)
            {
                _bossSprite.sprite = bossStage.bossSprite;

                var bounds = _bossSprite.sprite.bounds;

                if (bounds.size.x > 0 || bounds.size.y > 0)
                {
                    // Fits the longest side to 1.2 local units. A 2.4 by 1.5 sprite gets scale
                    // 0.5, and the question mark then gets 0.25 / 0.5 * 0.75 = 0.375, growing as
                    // the boss shrinks.
                    var scaleTransform = 1.2f / Mathf.Max(bounds.size.x, bounds.size.y);
                    _bossSprite.transform.localScale = new Vector3(scaleTransform, scaleTransform, 1);

                    if (_questionMarkSprite != null && scaleTransform > 0)
                    {
                        _questionMarkSprite.transform.localScale = new Vector3(0.25f / scaleTransform * 0.75f, 0.25f / scaleTransform * 0.75f, 1);
                    }
                }
                else
                {
                    Debug.LogError("No sprite, bounds 0");
                }
            }

            if (_bossOneLifeImageTemplate != null && _bossLifeImagesContainer != null)
            {
                // Grows the container to bossHp icons; with 2 children and 5 hit points it adds 3.
                for (int i = _bossLifeImagesContainer.childCount; i < bossStage.bossHp; i++)
                {
                    Instantiate(_bossOneLifeImageTemplate, _bossLifeImagesContainer);
                }

                // Counts down from the starting child count instead of rereading it, because
                // Destroy only removes objects at the end of the frame. With 5 children and 3 hit
                // points it destroys indices 4 and 3.
                for (int i = _bossLifeImagesContainer.childCount; i > bossStage.bossHp; --i)
                {
                    Destroy(_bossLifeImagesContainer.GetChild(i - 1).gameObject);
                }
            }

            _todoOnClick = onClick;

            if(isBossOnTop && boss.bossPrefab != null)
            {
                // While the mode is playing, the existing instance and _thisbossData are kept,
                // even for a different boss.
                if (!MainProcess.instance.GetMode<SpinnyGunMode>().isPlaying)
                {
                    if (isDifferentBoss || bossInstantiated == null)
                    {
                        _thisbossData = boss;

                        if (bossInstantiated != null)
                        {
                            Destroy(bossInstantiated);
                        }

                        bossInstantiated = Instantiate(boss.bossPrefab, this.transform);
                        // The prefab needs a BoxCollider2D on its root. Its bounds set the scale,
                        // fitting the longest side to 1.8; for example, a collider 3.6 wide gives
                        // 0.5.
                        var boxCollider2D = bossInstantiated.GetComponent<BoxCollider2D>();

                        var bounds = boxCollider2D.bounds;

                        if (bounds.size.x > 0 || bounds.size.y > 0)
                        {
                            var scaleTransform = 1.8f / Mathf.Max(bounds.size.x, bounds.size.y);
                            bossInstantiated.transform.localScale = new Vector3(scaleTransform, scaleTransform, 1);
                        }

                        normalAlphaColorsSpritesBoss.Clear();

                        var allSpritesRenderers = bossInstantiated.GetComponentsInChildren<SpriteRenderer>(true);
                        foreach (var renderer in allSpritesRenderers)
                        {
                            normalAlphaColorsSpritesBoss.Add(renderer, renderer.color.a);
                        }
                    }
                }

                if (bossInstantiated != null)
                {
                    // Only active children move to the Player layer, since GetComponentsInChildren
                    // is called without includeInactive.
                    foreach (var trans in bossInstantiated.GetComponentsInChildren<Transform>())
                    {
                        trans.gameObject.layer = LayerMask.NameToLayer("Player");
                    }

                    bossInstantiated.transform.localPosition = Vector3.zero;
                }

                if (_questionMarkSprite != null)
                {
                    _questionMarkSprite.gameObject.SetActive(false);
                }

                if (_bossSprite != null)
                {
                    // Zero scale and transparent black hide the flat sprite behind the prefab; the
                    // scaling code above restores its size on the next non-top call.
                    _bossSprite.color = new Color(0, 0, 0, 0);
                    _bossSprite.transform.localScale = Vector3.zero;
                }
                if (_bossMask != null)
                {
                    _bossMask.enabled = false;
                }
                if (_questionMark != null)
                {
                    _questionMark.SetActive(false);
                }
            }
            else
            {
                _thisbossData = boss;
                // Destroying leaves the field set, but Unity's overloaded null check reports it as
                // null once destruction completes, so Update then falls back to the sprite.
                if (bossInstantiated != null) 
                {
                    Destroy(bossInstantiated);
                }

                // updates mask color
                if (!_thisbossData.hasBeenBeaten)
                {
                    DeactivateEmote();

                    if(_bossMask != null)
                    {
                        var bossRarity = BossManager.instance.GetRarityFromDifficulty(_thisbossData.bossdifficulty);
                        var maskRarityColor = RarityManager.instance.GetRarityColor(bossRarity);

                        // The mask takes the rarity color derived from the boss difficulty while
                        // keeping its own alpha.
                        _bossMask.color = new Color(maskRarityColor.r, maskRarityColor.g, maskRarityColor.b, _bossMask.color.a);
                    }
                }

                // Name and life icons show only for beaten bosses; the mask and question marks
                // show only for unbeaten ones.
                if (_bossName != null)
                {
                    _bossName.enabled = _thisbossData.hasBeenBeaten;
                }
                if(_bossLifeImagesContainer != null)
                {
                    _bossLifeImagesContainer.gameObject.SetActive(_thisbossData.hasBeenBeaten);
                }
                if (_bossMask != null)
                {
                    _bossMask.enabled = !_thisbossData.hasBeenBeaten;
                }
                if (_questionMarkSprite != null)
                {
                    _questionMarkSprite.gameObject.SetActive(!_thisbossData.hasBeenBeaten);
                }
                if (_questionMark != null)
                {
                    _questionMark.SetActive(!_thisbossData.hasBeenBeaten);
                }
                if (_bossSprite != null)
                {
                    // Beaten bosses show in full color and unbeaten ones as a black silhouette,
                    // both keeping the current alpha.
                    if (_thisbossData.hasBeenBeaten)
                    {
                        _bossSprite.color = new Color(1, 1, 1, _bossSprite.color.a);
                    }
                    else
                    {
                        _bossSprite.color = new Color(0f, 0, 0, _bossSprite.color.a);
                    }
                }
            }                
            if (_unlockSecretBossText != null)
            {
                // Only legendary, unbeaten bosses describe their secret stage unlock condition. A
                // missing secret stage logs an error and returns, leaving the text as it was.
                if (BossManager.instance.GetBossRarity(boss.stageBoss.id) == SkinRarity.Legendary && !boss.hasBeenBeaten)
                {
                    var bossSecretStage = BossManager.instance.GetBossSecretStageFromBoss(boss.stageBoss.id);
                    if (bossSecretStage == null)
                    {
                        Debug.LogError("Boss secret but not secret ? " + boss.stageBoss.bossNameKey);
                        return;
                    }

                    if (!_unlockSecretBossText.enabled)
                    {
                        _unlockSecretBossText.enabled = true;
                    }

                    bossSecretStage.SetUnlockConditionDescription(_unlockSecretBossText);
                }
                else
                {
                    if (_unlockSecretBossText.enabled)
                    {
                        _unlockSecretBossText.enabled = false;
                    }
                }
            }
        }

        public void OnClick()
        {
            // Passes _thisbossData, which can lag behind the last SetBoss argument when the top
            // slot kept its prefab during play.
            _todoOnClick?.Invoke(_thisbossData, this.transform);
        }
    }
}
