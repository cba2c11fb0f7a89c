using UnityEngine;
using TORDATRA.TelbetorStarterKit;
using UnityEngine.Serialization;

namespace CaldeLin
{
    public class SettingsLayout : MonoBehaviour
    {
        // Unfortunately Unity will keep serializing instances of MonoBehaviours if they exist in an array.
        // In order to maintain a smooth migration process between versions, we have to retain this Serialization wizardry
        [SerializeField]
        [FormerlySerializedAs("_creditsButton")]
        private Transform _lastButtonToCenter;
        [SerializeField]
        private Transform _gridLayout;
        [SerializeField]
        private Transform _lastLine;
        [SerializeField]
        private bool _isTotalButtonCountOdd;

        private bool _isIphone;

        void Awake()
        {
            _isIphone = Application.platform == RuntimePlatform.IPhonePlayer;
            // Reapplies the layout when ads are disabled while this object is already enabled.
            AdsManager.instance.onAdsDisabled += Refresh;
        }

        void OnEnable()
        {
            Refresh();
        }

        public void Refresh()
        {
            // On iPhone, the last button moves to its own line when no-ads is not bought and the
            // count is odd. On other platforms it does so when no-ads is bought and the count is
            // odd.
            if (_isIphone ? !AdsManager.instance.hasBoughtNoAds && _isTotalButtonCountOdd : AdsManager.instance.hasBoughtNoAds && _isTotalButtonCountOdd)
            {
                _lastButtonToCenter.SetParent(_lastLine);
            }
            else
            {
                _lastButtonToCenter.SetParent(_gridLayout);
                // Back in the grid, it takes the last line's sibling index, which puts it just
                // before that line.
                _lastButtonToCenter.SetSiblingIndex(_lastLine.GetSiblingIndex());
            }
        }
    }
}
