/*
 * Copies another camera's orthographic size onto this camera every frame, so size changes on that
 * camera are followed within one frame.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraSizeCopier : MonoBehaviour
{
    [SerializeField] private Camera _cameraToCopy;

    private Camera _camera;

    private void Awake()
    {
        _camera = GetComponent<Camera>();
    }

    private void Update()
    {
        if (_camera.orthographicSize != _cameraToCopy.orthographicSize)
        {
            _camera.orthographicSize = _cameraToCopy.orthographicSize;
        }
    }
}
