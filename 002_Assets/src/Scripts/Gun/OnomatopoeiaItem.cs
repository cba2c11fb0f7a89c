/*
 * Pops its object in from zero to its starting X scale over 0.2 seconds, holds it for 0.2 seconds,
 * shrinks it back to zero over 0.2 seconds and then destroys it. Only the X scale is read; Y
 * follows it and Z is forced to 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OnomatopoeiaItem : MonoBehaviour
{
    float _originalScale;
    float _scaleInDuration = .2f;
    float _waitBetweenDuration = .2f;
    float _scaleOutDuration = .2f;

    private IEnumerator Start()
    {
        _originalScale = transform.localScale.x;
        float t = 0;
        while(t < _scaleInDuration)
        {
            var newScale = Mathf.Lerp(0, _originalScale, t / _scaleInDuration);
            transform.localScale = new Vector3(newScale, newScale, 1);
            t += Time.deltaTime;
            yield return null;
        }
        // The loop exits before t reaches the full duration, so the exact final scale is set here;
        // the shrink phase ends the same way at zero.
        transform.localScale = new Vector3(_originalScale, _originalScale, 1);
        yield return new WaitForSeconds(_waitBetweenDuration);

        t = 0;
        while (t < _scaleOutDuration)
        {
            var newScale = Mathf.Lerp(_originalScale, 0, t / _scaleOutDuration);
            transform.localScale = new Vector3(newScale, newScale, 1);
            t += Time.deltaTime;
            yield return null;
        }
        transform.localScale = new Vector3(0, 0, 1);

        Destroy(gameObject);
    }

}
