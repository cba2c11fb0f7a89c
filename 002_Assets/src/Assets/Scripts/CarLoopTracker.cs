/*
 * Forwards gameplay events to the tracking manager as named analytics events. A static method that
 * Unity runs on load caches the tracking manager instance and subscribes handlers to skin unlocks,
 * rewarded videos, save-me use and play starts. Each handler logs a single event name with no
 * parameters.
 */
using UnityEngine;
using TORDATRA.TelbetorStarterKit;
using System;
using CaldeLin;

namespace CaldeLin {
    public class CarLoopTracker {
        private const string PLAY_EVENT = "Play";
        private const string GACHA_EVENT = "Gacha";
        private const string SAVEME_EVENT = "SaveMe";
        private const string REWARDED_VIDEO_EVENT = "RewardedVideo";

        private static TORDATRA.TelbetorStarterKit.Tracking.TrackingManager _trackingMgr;

        [RuntimeInitializeOnLoadMethod]
        static void RegisterToEvents() {

            _trackingMgr = TORDATRA.TelbetorStarterKit.Tracking.TrackingManager.instance;
            SkinManager.onSkinUnlocked +=
                OnSkinUnlocked;

            AdsManager.instance.onRewardedVideoShown +=
                OnRewardedVideo;

            GameOverManager.onSaveMeUsed +=
                OnSaveMeUsed;

            SpinnyGunMode.onPlay += OnPlay;


        }

        static void OnPlay() {
            _trackingMgr.LogEvent(PLAY_EVENT, null);
        }

        /// <summary>
        /// Only gacha unlocks are logged; skins unlocked any other way produce no event.
        /// </summary>
        static void OnSkinUnlocked(SkinData unlockedSkin, bool isGacha) {
            if (isGacha) {
                _trackingMgr.LogEvent(GACHA_EVENT, null);
            }
        }

        static void OnRewardedVideo() {
            _trackingMgr.LogEvent(REWARDED_VIDEO_EVENT, null);
        }

        static void OnSaveMeUsed() {
            _trackingMgr.LogEvent(SAVEME_EVENT, null);
        }
    }
}
