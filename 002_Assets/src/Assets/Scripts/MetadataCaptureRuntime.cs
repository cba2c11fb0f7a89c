using System;
using UnityEngine;

/// <summary>
/// Tells the scene when the screen resolution changes (as the capture tool does when it switches to another device's
/// resolution): the targets and the track then scale themselves again.
/// </summary>
public class MetadataCaptureRuntime : MonoBehaviour
{
    public static event Action onResolutionChanged;

    private int _width;
    private int _height;

    private void Awake()
    {
        _width = Screen.width;
        _height = Screen.height;
    }

    private void Update()
    {
        if (Screen.width != _width || Screen.height != _height)
        {
            _width = Screen.width;
            _height = Screen.height;

            if (onResolutionChanged != null)
            {
                onResolutionChanged();
            }
        }
    }
}
