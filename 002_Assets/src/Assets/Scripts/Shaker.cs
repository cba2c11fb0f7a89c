using UnityEngine;

/// <summary>
/// Shakes its transform for a moment on Shake(). The shake is an offset added after the frame's moves
/// and removed before the next frame's, so it never drifts what others do with the transform.
/// </summary>
public class Shaker : MonoBehaviour
{
    [SerializeField]
    private float _duration = 0.15f;
    [SerializeField]
    private float _amplitude = 0.1f;

    private float _timeLeft;
    private Vector3 _offset;

    public void Shake()
    {
        _timeLeft = _duration;
    }

    private void Update()
    {
        transform.localPosition -= _offset;
        _offset = Vector3.zero;
    }

    private void LateUpdate()
    {
        if (_timeLeft > 0f)
        {
            _timeLeft -= Time.deltaTime;
            _offset = Random.insideUnitCircle * _amplitude;
            transform.localPosition += _offset;
        }
    }
}
