/*
 * Shows an emote sprite in a speech bubble. IntializeEmote attaches the bubble to a parent and
 * picks a sprite for a state, while TriggerEmoteBossList reactivates the object and picks from
 * every configured sprite. Update repositions the bubble each frame while a parent is set. Once
 * the lifetime passes, Update fires the Animator's Disappear trigger and destroys the object half
 * a second later unless overrideEmote is set. Sprite swaps go through the Appear and Disappear
 * triggers, with OnEmoteDisappeared finishing a deferred swap.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BossEmote
{
	[SerializeField]public BossEmoteState state;
	[SerializeField]public List<Sprite> emote;


}
public class EmoteBoss : MonoBehaviour
{
	[SerializeField] private List<BossEmote> _emotesBosses;
	[SerializeField] private SpriteRenderer _spriteEmote = null;
	[SerializeField] public Transform _bubble;

	[SerializeField] private bool overrideEmote = false;

	private Transform _parent;
	public bool toDestroy = false;

	private float lifeTime = 1.5f;

	[SerializeField] private float _offsetRotationNoRotation = 145;
	[SerializeField] private float _offsetRotationRotation = 145;
	[SerializeField] private float _offsetRotationAimRotation = -55;

	[SerializeField] private Vector3 _distanceFromBoss = new Vector3(0.44f, 0.44f, 1);
	[SerializeField] private Vector3 _center = new Vector3(0, 1.5f, 0);

	[SerializeField] private float _multiplier = 1;

	[SerializeField] private Vector3 _offsetBubble = new Vector3(0f, 0f, 0f);
	[SerializeField] private Vector3 _offsetEmoticone = new Vector3(0.3f, -1.3f, -1f);

	private bool _isTriggeredFromBossList;


	private float numberSecondsLife = 0;

	private bool targetDisableRotation = false;

	private Sprite spriteToSetAfterDisapearring;

	private Transform _scalable;
	private Vector3 _initialScaleParent;

	public void Update()
	{
		// Child 0 is cached lazily as the part that SetPosition rescales to follow the parent's
		// scale.
		if (_scalable == null)
		{
			_scalable = transform.GetChild(0);
		}
		if (_parent != null)
		{
			SetPosition(_parent);
		}
		else if(!_isTriggeredFromBossList)
		{
			numberSecondsLife = lifeTime;
		}
		
		
		numberSecondsLife += Time.deltaTime;

		// toDestroy keeps the trigger from firing every frame; TriggerEmoteBossList clears it so a
		// kept object can show again.
		if (numberSecondsLife > lifeTime && !toDestroy)
		{
			gameObject.GetComponent<Animator>().SetTrigger("Disappear");

			if (!overrideEmote)
			{
				// With overrideEmote set the object survives the Disappear animation, so it can be
				// reused.
				Destroy(gameObject,0.5f);
			
			}
			toDestroy = true;
		}

		
	}

	public void Deactivate()
	{
		if (gameObject.activeSelf)
		{
			gameObject.SetActive(false);
		}
	}


	public void TriggerEmoteBossList()
	{
		_isTriggeredFromBossList = true;
		if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}
		numberSecondsLife = 0;
		toDestroy = false;
		if(_spriteEmote==null)
			{
				Debug.LogError("Missing link");
				return;
			}
			List<Sprite> allEmote=new List<Sprite>();
			foreach (var bosseEmote in _emotesBosses)
			{
				
				foreach (var emot in bosseEmote.emote)
				{
					allEmote.Add(emot);
				}
				
			}


			// Integer Random.Range excludes the upper bound, so index falls in 0..Count-1 of the
			// flattened sprite list.
			int index = UnityEngine.Random.Range(0,allEmote.Count);
		
			SetEmoticone(allEmote[index]);
	}
	
	private void SetEmoticone(Sprite emoji)
	{
		// With no sprite yet, the new one is held and Disappear runs first; OnEmoteDisappeared
		// later applies it and fires Appear.
		if (_spriteEmote.sprite == null)
		{
			spriteToSetAfterDisapearring = emoji;
			gameObject.GetComponent<Animator>().SetTrigger("Disappear");
		}
		else
		{
			_spriteEmote.sprite = emoji;
			gameObject.GetComponent<Animator>().SetTrigger("Appear");
		}
	}
	
	/// <summary>
	/// Only the first emote entry whose state matches is used. If none matches, the sprite is left
	/// unchanged.
	/// </summary>
	public void IntializeEmote(BossEmoteState state, Transform parent,bool disableRotation,Vector3 initialScaleTarget)
	{
		_initialScaleParent = initialScaleTarget;
		_isTriggeredFromBossList = false;
		targetDisableRotation = disableRotation;
		numberSecondsLife = 0;
		_parent = parent;
		if(_spriteEmote==null)
		{
			Debug.LogError("Missing link");
			return;
		}


		foreach (var bosseEmote in _emotesBosses)
		{
			if (bosseEmote.state == state)
			{
				int index = UnityEngine.Random.Range(0,bosseEmote.emote.Count);
				if (index < 0 || index > bosseEmote.emote.Count - 1)
				{
					Debug.LogError("Index error "+index+" "+bosseEmote.emote.Count);
				}
				else
				{
					SetEmoticone(bosseEmote.emote[index]);
				}
				break;
			}
		}


		// The child scale is reset, then Update runs at once so the bubble is placed before the
		// next frame renders.
		transform.GetChild(0).localScale = new Vector3(1,1,1);
		Update();
    }

	public void OnEmoteDisappeared()
	{
		if (spriteToSetAfterDisapearring != null)
		{
			_spriteEmote.sprite = spriteToSetAfterDisapearring;
			spriteToSetAfterDisapearring = null;
			gameObject.GetComponent<Animator>().SetTrigger("Appear");
		}
	}
	private void SetPosition(Transform parent)
	{
		if(_bubble==null || _spriteEmote==null)
		{
			Debug.LogError("Missing link "+(_spriteEmote==null)+" "+(_bubble==null));
			return;
		}
		
		// The parent position is rotated 30 degrees about the origin and pulled in to 85%. For
		// example, a parent at (1,0) gives (0.866,0.5), then (0.736,0.425).
		float angle = (Mathf.PI/6.0f);
		_bubble.position = new Vector3((float)(parent.position.x*Math.Cos(angle)-parent.position.y*Math.Sin(angle))
			,(float)(parent.position.x*Math.Sin(angle)+parent.position.y*Math.Cos(angle))
			,0.0f);
		_bubble.position *= 0.85f;
		
		Vector3 difference = _parent.position - _bubble.position;
		// The bubble points toward the parent, with a configured offset chosen by whether the
		// target's rotation is disabled.
		float rotationZ = Mathf.Atan2(difference.y, difference.x) * Mathf.Rad2Deg + (targetDisableRotation ? _offsetRotationNoRotation : _offsetRotationRotation);
		_bubble.rotation = Quaternion.Euler(0f, 0f , rotationZ);

		
		_spriteEmote.transform.localPosition = _offsetEmoticone;
		
		// Keeps the emote sprite upright no matter how the bubble is turned.
		_spriteEmote.transform.rotation = Quaternion.Euler(0f, 0f , 0f);

		// Scales by the ratio of the parent's current scale to its scale at init. For example, a
		// lossyScale of (2,2,2) over (1,1,1) gives (2,2,2). Each initial component must be
		// nonzero.
		_scalable.transform.localScale = new Vector3(parent.transform.lossyScale.x / _initialScaleParent.x, parent.transform.lossyScale.y / _initialScaleParent.y, parent.transform.lossyScale.z / _initialScaleParent.z);


	}
}
