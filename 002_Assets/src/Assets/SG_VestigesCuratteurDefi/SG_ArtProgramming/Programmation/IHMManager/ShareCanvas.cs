/*
 * Places a score label at the height where the world origin appears on screen. When triggered, it
 * writes the current score and captures a screenshot after a real-time delay.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

namespace CaldeLin
{
    public class ShareCanvas : MonoBehaviour
    {
        [SerializeField]
        private Text _scoreDisplay = null;
        private RectTransform _scoreRect = null;

        [SerializeField]
        private float _screenshotDelay = 0.5f;

        private void Awake()
        {
            Vector3 rectPoint = Camera.main.WorldToViewportPoint(Vector3.zero);
            // Maps viewport y onto a 1920-unit-tall canvas centered at 0; for example, viewport
            // 0.6 gives 192.
            _scoreDisplay.rectTransform.anchoredPosition = new Vector2(0, ((rectPoint.y - 0.5f) * 1920));
        }

        private void SayCheese()
        {
            _scoreDisplay.text = StatsManager.instance.currentScore.ToString();

            StartCoroutine(DelayedScreenshot());
        }

        IEnumerator DelayedScreenshot()
        {
            // The realtime wait ignores Time.timeScale, so a paused game still reaches the
            // capture.
            yield return new WaitForSecondsRealtime(_screenshotDelay);

            ViralityManager.instance.CaptureScreenshot();
        }
    }
}
