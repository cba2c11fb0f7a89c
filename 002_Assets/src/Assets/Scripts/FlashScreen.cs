/*
 * Plays the fever fire flash animation on each gun shot, but only while fever effects have enabled
 * it through ShouldFlash.
 */
using UnityEngine;
using UnityEngine.UI;


[RequireComponent(typeof(Animator), typeof(Image))]
public class FlashScreen : MonoBehaviour
{
	private Animator _animator;
	private bool _shouldFlash;

	private void Awake()
	{
		_animator = GetComponent<Animator>();
		Gun.onFire += Animate;
		
	}

	void OnDestroy()
	{
		Gun.onFire -= Animate;
	}

	public void Animate()
	{
		if (_shouldFlash)
		{
			_animator.SetTrigger("FeverModeFire");
		}
	}

	public void ShouldFlash(bool shouldFlash)
	{
		_shouldFlash = shouldFlash;
	}
}
