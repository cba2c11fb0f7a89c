/*
 * Previews a premium gun skin, lets the player test-fire it, and unlocks it by purchase or by
 * watching rewarded videos. SetParameters must run before showing, since OnShow reads the selected
 * item's skin for the title color and name. Static events broadcast fire-button press and release,
 * the fire button's position after showing, and closing, so other components can drive a live
 * preview. Failed purchases or videos re-queue this popup, while successful unlocks hand off to
 * SGSkinPopup.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TORDATRA.TelbetorStarterKit;

public class SGPremiumSkinTestPopup : Popup {
    [SerializeField]
    private GameObject _premiumSkinGameObject;

    [SerializeField]
    protected LocalizationKey _closeButtonTextId;

    [SerializeField]
    protected LocalizationKey _titleTextId;

    [SerializeField]
    protected Button _fireButton;
    [SerializeField]
    protected Button _advertisementButton;
    [SerializeField]
    protected Text _advertisementButtonText;
    [SerializeField]
    protected LocalizationKey _advertisementButtonTextId;
    [SerializeField]
    protected Button _buyButton;
    [SerializeField]
    protected Text _buyButtonText;

    private GunUI _gunUI;
    private SGPremiumGunItem _selectedItem;
    private SGPremiumItemView _selectedItemView;

    public static event Action<Vector3> onShow;
    public static event Action onClose;
    public static event Action onFire;
    public static event Action onFireStop;

    private void Awake() {
        _buyButton.onClick.AddListener(OnBuyClicked);
        _advertisementButton.onClick.AddListener(OnAdvertisementClicked);

        // The EventTrigger is added at runtime so that pointer down raises onFire and pointer up
        // raises onFireStop, keeping fire active while the button is held.
        EventTrigger trigger = _fireButton.gameObject.AddComponent<EventTrigger>();
            var pointerUp = new EventTrigger.Entry();
            pointerUp.eventID = EventTriggerType.PointerUp;
            pointerUp.callback.AddListener((e) =>
            {
                if (onFireStop != null)
                {
                    onFireStop();
                }
            });
            trigger.triggers.Add(pointerUp);

            var pointerDown = new EventTrigger.Entry();
            pointerDown.eventID = EventTriggerType.PointerDown;
            pointerDown.callback.AddListener((e) =>
            {
                if (onFire != null)
                {
                    onFire();
                }
            });
            trigger.triggers.Add(pointerDown);
    }

    protected override void OnShow()
    {
        SetUIElementsActive(true , false, true, false);
        _premiumSkinGameObject.SetActive(true);
        LocalizationManager.instance.SetStringToText(_closeButtonTextId, _mainBtnText);

        SGSkinData data = (SGSkinData)_selectedItem.skin;

        if (data == null)
        {
            Debug.LogError("Error : the selected skin is not a spinny gun data skin");
        }

        _titleTextUI.color = RarityManager.instance.GetRarityColor(data.Rarity);
        LocalizationManager.instance.SetStringToText(data.displayNameKey , _titleTextUI);

        if (onShow != null)
        {
            // The fire button's position is sent 0.1 seconds after showing rather than during
            // OnShow, and the coroutine is only started when onShow has a listener.
            StartCoroutine(DelayedCallback(0.1f));
        }
    }

    private IEnumerator DelayedCallback(float delay)
    {
        yield return new WaitForSeconds(delay);
        onShow(_fireButton.GetComponent<RectTransform>().transform.position);
    }

    public override void OnMainButtonPressed()
    {
        HideGunUi();
    }

    private void HideGunUi()
    {
        if (_gunUI == null)
        {
            // The lookup is cached after the first success. FindObjectOfType only finds active
            // objects, so nothing is hidden when no GunUI is active.
            _gunUI = FindObjectOfType<GunUI>();
        }
        if (_gunUI != null)
        {
            _gunUI.Hide();
        }
    }

    public override void OnClose()
    {
        _premiumSkinGameObject.SetActive(false);
        _titleTextUI.color = Color.black;
        // Refreshes the item view passed to SetParameters so its lock state reflects any unlock
        // made while this popup was open.
        _selectedItemView.RefreshLockStatus();
        HideGunUi();

        if (onClose != null)
        {
            onClose();
        }
    }

    public void SetParameters(SGPremiumGunItem gunItem, SGPremiumItemView itemView)
    {
        _selectedItem = gunItem;
        _selectedItemView = itemView;
        _buyButtonText.text = gunItem.GetPriceString();
        UpdateVideoCount(gunItem);
    }

    private void OnBuyClicked()
    {
        if (_selectedItem == null)
        {
            Debug.LogError("No item was selected");
            return;
        }

        bool bought = _selectedItem.Buy(result => 
        {
            if (result)
            {
                StartCoroutine(DelayedSkinUnlockPopup());
            }
            else
            {
                StartCoroutine(DelayedQueuePopup());
            }
        }, true);

        // A false return from Buy re-queues the popup one frame later, the same as a failed
        // purchase callback.
        if (!bought)
        {
            StartCoroutine(DelayedQueuePopup());
        }
    }

    private IEnumerator DelayedQueuePopup()
    {
        yield return null;
        PopupView.QueuePopup(this);
    }

    private IEnumerator DelayedSkinUnlockPopup()
    {
        yield return null;
        var popupGun = PopupView.GetPopup<SGSkinPopup>();
        popupGun.SetParameters(_selectedItem.skin);
        PopupView.QueuePopup(popupGun);
    }

    private void OnAdvertisementClicked()
    {
        if (_selectedItem == null)
        {
            Debug.LogError("No item was selected");
            return;
        }

        var failed = !_selectedItem.WatchVideoToUnlock((result) => 
        {
            if (!result)
            {
                AdsManager.instance.ShowVideoErrorPopup();
                PopupView.QueuePopup(this);
                return;
            }

            // Example with videoAmount 3: after the first and second videos at least one remains,
            // so only the counter label changes. After the third none remain, and the unlock popup
            // is shown directly rather than queued.
            if (_selectedItem.GetRemainingVideoAmount() >= 1)
            {
                UpdateVideoCount(_selectedItem);
            }
            else
            {
                var popupGun = PopupView.GetPopup<SGSkinPopup>();
                popupGun.SetParameters(_selectedItem.skin);
                PopupView.ShowPopup<SGSkinPopup>();
            }
        });

        if (failed)
        {
            AdsManager.instance.ShowVideoErrorPopup();
            PopupView.QueuePopup(this);
        }
    }

    private void UpdateVideoCount(SGPremiumGunItem gunItem)
    {
        // The localized text receives the current video progression and the required total as
        // format arguments, for example 1 and 3.
        LocalizationManager.instance.SetStringToText(_advertisementButtonTextId, _advertisementButtonText, gunItem.GetCurrentVideoProgression(), gunItem.videoAmount);
    }
}
