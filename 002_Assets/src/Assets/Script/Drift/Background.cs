/*
 * Shows one of several textures on this object's material and switches to another with a fade. The
 * new texture goes into the shader's _SwitchTex slot while the alpha of the material colour falls
 * from 1 to 0. The new texture then becomes the main texture and the colour returns to white.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Used to switch the background in game with a fade.
/// </summary>
public class Background : MonoBehaviour
{
    public Texture2D[] textures;
    public float fadeDuration = 0.25f;

    private Material _material;
    private int _currentBackground;

    private void Awake()
    {
        _material = GetComponent<Renderer>().material;

        //Sets up background to fit width
        Vector3 newScale = transform.localScale;
        // Widens the object to the screen's aspect ratio: with a height of 10 on a 1080x1920
        // screen, the width becomes 5.625.
        newScale.x = (newScale.y * Screen.width) / Screen.height;
        transform.localScale = newScale;
    }

    public void SelectNextBackground()
    {
        StartCoroutine(FadeFront());
    }

    private IEnumerator FadeFront(int index = -1)
    {
        {
            int newIndex = index;
            // A negative index means pick a random texture other than the current one. If 1000
            // draws all match the current one, as happens with a single texture, it logs an error
            // and stops.
            if (newIndex < 0)
            {
                newIndex = _currentBackground;

                int detectInfinite = 1000;
                while (newIndex == _currentBackground)
                {
                    detectInfinite--;
                    if (detectInfinite == 0)
                    {
                        Debug.LogError("infinite loop " + index + " " + textures.Length);
                        yield break;
                    }

                    newIndex = Random.Range(0, textures.Length);
                }
            }

            _currentBackground = newIndex;
        }

        _material.SetTexture("_SwitchTex", textures[_currentBackground]);

        Color color = Color.white;
        for (float t = 0f; t <= fadeDuration; t += Time.deltaTime)
        {
            color.a = Mathf.Lerp(1, 0, t / (fadeDuration));
            _material.color = color;
            yield return null;
        }
        _material.color = Color.white;
        _material.mainTexture = textures[_currentBackground];
    }

    public void Clear(bool withFade = false)
    {
        if (withFade)
        {
            // With a fade, goes to texture 0 through the same coroutine.
            StartCoroutine(FadeFront(0));
        }
        else
        {
            _currentBackground = 0;
            _material.mainTexture = textures[0];
            _material.color = Color.white;
        }
    }
}
