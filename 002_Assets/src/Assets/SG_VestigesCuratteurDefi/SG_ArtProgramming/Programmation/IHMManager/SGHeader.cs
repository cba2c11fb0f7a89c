/*
 * Fades a header CanvasGroup in and out on game mode events. It fades out when play starts, and
 * fades back in when a boss reward ends or, after a two-second wait, when the game is over. Each
 * fade runs as a coroutine, and its stored handle blocks a second copy of the same fade. Each fade
 * also cancels the opposite fade before running.
 */
using System.Collections;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

public class SGHeader : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup _canvaGroup = null;

    /// <summary>
    /// Holds the alpha reached by the last completed fade. Fades lerp from this value rather than
    /// from the canvas's current alpha, so an interrupted fade restarts from the previous end
    /// value.
    /// </summary>
    private float alpha = 1f;

    private Coroutine fadeInCoroutine = null;
    private Coroutine fadeOutCoroutine = null;

    private void Awake()
    {
        // These are static events, so OnDestroy must remove the same handlers or the mode keeps
        // calling a destroyed object.
        SpinnyGunMode.onBossRewardEnd += OnBossKilled;
        SpinnyGunMode.onGameOver += OnGameOver;
        SpinnyGunMode.onPlay += OnPlay;
    }

    private void OnDestroy()
    {
        SpinnyGunMode.onBossRewardEnd -= OnBossKilled;
        SpinnyGunMode.onGameOver -= OnGameOver;
        SpinnyGunMode.onPlay -= OnPlay;
    }

    private void OnPlay()
    {
        if (fadeOutCoroutine == null)
        {
            fadeOutCoroutine = StartCoroutine(FadeOut(0.1f, 0));
        }
    }

    private void OnGameOver(bool isBestScore)
    {
        if (fadeInCoroutine == null)
        {
            fadeInCoroutine = StartCoroutine(FadeIn(0.1f, 2));
        }
    }

    private void OnBossKilled(bool isBestScore)
    {
        if (fadeInCoroutine == null)
        {
            fadeInCoroutine = StartCoroutine(FadeIn(0.1f, 0));
        }
    }

    IEnumerator FadeOut(float duration, float initalWaitTime)
    {
        if (fadeInCoroutine != null)
        {
            StopCoroutine(fadeInCoroutine);
            fadeInCoroutine = null;
        }

        var t = 0f;
        while (t < initalWaitTime)
        {
            t += Time.deltaTime;
            yield return null;
        }

        t = 0f;

        while (t < duration)
        {
            t += Time.deltaTime;

            // With duration 0.1 at 60 frames per second, t/duration grows by about 0.17 per frame,
            // so the fade takes roughly six frames; Lerp clamps the final overshoot.
            _canvaGroup.alpha = Mathf.Lerp(alpha, 0, t / duration);

            yield return null;
        }

        // Snaps to the exact end state and later clears the handle, so a later event can start a
        // new fade.
        _canvaGroup.alpha = 0f;
        _canvaGroup.interactable = false;

        alpha = 0f;

        fadeOutCoroutine = null;
    }

    IEnumerator FadeIn(float duration, float initalWaitTime)
    {
        if (fadeOutCoroutine != null)
        {
            StopCoroutine(fadeOutCoroutine);
            fadeOutCoroutine = null;
        }

        var t = 0f;
        while (t < initalWaitTime)
        {
            t += Time.deltaTime;
            yield return null;
        }

        t = 0f;

        while (t < duration)
        {
            t += Time.deltaTime;

            _canvaGroup.alpha = Mathf.Lerp(alpha, 1, t / duration);

            yield return null;
        }

        _canvaGroup.alpha = 1f;
        _canvaGroup.interactable = true;

        alpha = 1f;

        fadeInCoroutine = null;
    }
}
