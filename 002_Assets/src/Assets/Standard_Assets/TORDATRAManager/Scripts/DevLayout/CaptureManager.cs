/*
 * A developer panel whose buttons run debug actions: wiping the save, unlocking bosses and skins,
 * adding stages, score and currency, toggling forced fever, hiding HUD parts and scheduling
 * delayed screenshots. The panel content starts hidden and is shown and hidden by OnOpen and
 * OnClose. Public static flags such as shouldRemoveNotifications and UIShouldBeRemoved are only
 * set here. The screenshot delay is stored statically and acted on when TakeScreenShotIfNeeded is
 * called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit.Tracking;
using UnityEngine.SceneManagement;

namespace TORDATRA.TelbetorStarterKit
{
    public class CaptureManager : MonoBehaviour
    {

        [SerializeField] private GameObject _content = null;

        private SpinnyGunMode _mode ;


        public static bool shouldRemoveNotifications;

        /// <summary>
        /// -1 means no screenshot is scheduled. Any value of 0 or more stays set, so every later
        /// TakeScreenShotIfNeeded call schedules another screenshot.
        /// </summary>
        private static float SecondsAfterShootScreenshot = -1;

        private void Awake()
        {
            _content.SetActive(false);
            _mode = MainProcess.instance.GetMode<SpinnyGunMode>();
        }
        public void OnOpen()
        {
            _content.SetActive(true);
        }

        public void OnClose()
        {
            _content.SetActive(false);
        }

        public void OnClickDeleteSave()
        {
            SROptions.Current.DeleteSave();
        }

        public void OnClickAllBossesUnlock()
        {
            SROptions.Current.SetBossesAsFought();
        }

        public void OnClickAllskins()
        {
            SROptions.Current.UnlockAllSkins();      
        }

        public void RemoveNotifications()
        {
            shouldRemoveNotifications = !shouldRemoveNotifications;
        }

        bool isFeverForced;

        public void AddStage()
        {
            var stagesToAdd = 3;
            // Adds three stages, then refreshes the stage text if an in-game view exists.
            StatsManager.instance.currentStage += stagesToAdd;
            var inGameView = GameObject.FindObjectOfType<SpinnyGun.SGInGameView>();
            if (inGameView != null)
            {
                inGameView.RefreshStageText();
            }
        }

        public void AddHighscore()
        {
            var pointsToAdd = 17;
            // For example, a best score of 100 calls SetScore(117).
            StatsManager.instance.SetScore(StatsManager.instance.bestScore + pointsToAdd);
        }

        public void AddCash()
        {
            var amount = 478;
            StatsManager.instance.AddCurrency(amount, false);
        }

        public void TakeScreenShotAfterXSecondsShoot(float seconds)
        {
            SecondsAfterShootScreenshot = seconds;
        }

        public static void TakeScreenShotIfNeeded()
        {
            if (SecondsAfterShootScreenshot >= 0)
            {
                // The static method has no component of its own, so the coroutine runs on the
                // MainProcess instance.
                MainProcess.instance.StartCoroutine(TakeScreenshot(SecondsAfterShootScreenshot));
            }
        }


        private static IEnumerator TakeScreenshot(float seconds)
        {
            yield return new WaitForSeconds(seconds);
            // Time, delay and a random value keep successive screenshot file names apart.
            ScreenCapture.CaptureScreenshot( "Screenshot_"+Time.time+"_"+seconds+"_"+Random.value);
        }

        public void ChangeFever()
        {
            if (!isFeverForced)
            {
                // The first press forces fever with 10, the next forces an exit, alternating on
                // the local flag.
                _mode.ForceEnterFeverMode(10);
            }
            else
            {
                _mode.ForceExitFeverMode();
            }

            isFeverForced = !isFeverForced;
            
        }

        public static bool UIShouldBeRemoved;
        public void RemoveUI()
        {
            UIShouldBeRemoved = true;
            var xpView =FindObjectOfType<SGXpView>();
            if (xpView != null)
            {
                xpView.gameObject.SetActive(false);
            }
            var currencyView = FindObjectOfType<SGCurrencyView>();
            if (currencyView != null)
            {
                currencyView.gameObject.SetActive(false);
            }

            var inGameView = FindObjectOfType<SpinnyGun.SGInGameView>();
            // Only direct children of the in-game view are checked, and they are hidden by exact
            // name, so those names must match the hierarchy.
            if (inGameView != null)
            foreach (Transform item in inGameView.transform)
            {
                if (item.gameObject.name == "BestScore")
                {
                    item.gameObject.SetActive(false);
                }
                if (item.gameObject.name == "StageContainer")
                {
                    item.gameObject.SetActive(false);
                }
                if (item.gameObject.name == "MissLifeContainer")
                {
                    item.gameObject.SetActive(false);
                }
                if (item.gameObject.name == "Score")
                {
                    item.gameObject.SetActive(false);
                }
            }
        }
        
    }
}
