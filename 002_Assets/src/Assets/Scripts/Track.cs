/*
 * Owns the circular track: it fits the track's radius to the screen's aspect ratio, spawns a
 * stage's targets around it and broadcasts speed and boss-phase changes to them. SpawnTargets
 * places targets along the four sides of a square projected onto the circle, starts each orbit
 * through Target.SetTrack and keeps the list that the speed and phase methods loop over. The
 * static radiusCircle and track fields share the latest radius and instance with other classes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;
using Random = UnityEngine.Random;

public class Track : MonoBehaviour
{
	[SerializeField] private float halfSizeValue = 0.47f;
	[SerializeField] private Transform _track;
	
	private List<Target> _spawnedTargets =new List<Target>();

	/// <summary>
	/// Written by Scale; Target.Scale reads it to move targets onto the resized circle.
	/// </summary>
	public static float radiusCircle{ get; private set; }

	/// <summary>
	/// World y of the bottom edge of the track sprite; stays -1 until a Track has scaled.
	/// </summary>
	private static float _botPositionTrack=-1;
	
	public static float GetBotPositionTrack()
	{
		return _botPositionTrack;
	}
	
	private float _radiusCircle = 2.5f;

	private Gun _player;

	private Vector3[] _points;

	private Collider2D _trigger;

	private Vector2 referenceSize = new Vector2(1080, 1920);

	public static Track track;
	private void Awake()
	{
		_trigger = GetComponent<Collider2D>();
		
		_player = GameObject.FindGameObjectWithTag("Player").GetComponent<Gun>();
        
		MetadataCaptureRuntime.onResolutionChanged += Scale;

		Scale();

		track = this;
	}

	private void OnDestroy()
	{
		MetadataCaptureRuntime.onResolutionChanged -= Scale;
	}
	
	/// <summary>
	/// Shrinks the track on screens taller than 1080x1920 and caps it at halfSizeValue otherwise.
	/// Example: 1080x2400 gives a ratio of 2.22 and a scale of 0.47*1.78/2.22 ≈ 0.376, so the
	/// radius is about 1.88. The reference screen gives 0.47 and a radius of 2.35.
	/// </summary>
	public void Scale()
	{
		var ratio = (float)Screen.height / Screen.width;
		var newRadius = halfSizeValue * (referenceSize.y / referenceSize.x) / ratio;
		if (newRadius > halfSizeValue)
			newRadius = halfSizeValue;
		_track.localScale = new Vector3(newRadius, newRadius, 1);

		_radiusCircle = newRadius * 5f;
		radiusCircle = _radiusCircle;

		_botPositionTrack = _track.position.y - _track.GetComponent<SpriteRenderer>().bounds.size.y / 2;
	}

	/// <summary>
	/// Skips targets Unity reports as destroyed, and reaches only the list from the last
	/// SpawnTargets.
	/// </summary>
	public void ApplySpeedToTargets(float speed)
	{
		if (_spawnedTargets == null)
		    return;
		for (var i = 0; i < _spawnedTargets.Count; i++)
		{
			if (_spawnedTargets[i] != null)
				_spawnedTargets[i].speed = speed;
		}
	}
	
	public void BeginTurnAroundPhase(BossPhase phase)
	{
		if (_spawnedTargets == null)
			return;
		for (var i = 0; i < _spawnedTargets.Count; i++)
		{
			if (_spawnedTargets[i] != null)
				_spawnedTargets[i].SetTurnAround(phase);
		}
	}
	
	public void ClearTurnAroundPhase()
	{
		if (_spawnedTargets == null)
			return;
		for (var i = 0; i < _spawnedTargets.Count; i++)
		{
			if (_spawnedTargets[i] != null)
				_spawnedTargets[i].UnsetTurnPhase();
		}
	}
	
	public void BeginTpPhaseToTargets(BossPhase phase)
    {
        if (_spawnedTargets == null)
            return;
        for (var i = 0; i < _spawnedTargets.Count; i++)
        {
            if (_spawnedTargets[i] != null)
                _spawnedTargets[i].SetTpPhase(phase);
        }
    }
	
	public void ClearTpPhaseToTargets()
    {
        if (_spawnedTargets == null)
            return;
        for (var i = 0; i < _spawnedTargets.Count; i++)
        {
            if (_spawnedTargets[i] != null)
                _spawnedTargets[i].UnsetTpPhase();
        }
    }

    public static Quaternion GetRotation(Vector3 src, Vector3 dst){
        var travelDir = dst - src;
        travelDir.Normalize();
        return Quaternion.AngleAxis(-90, travelDir) * Quaternion.LookRotation(Vector3.Cross(
            travelDir,
            Vector3.back), Vector3.up);
    }

	/// <summary>
	/// Walks the square's sides counterclockwise, starting from the bottom. When the stage allows
	/// it, each swap flag has an even chance of exchanging top with bottom or left with right. The
	/// tracked list is then replaced with everything in outSpawnedTargets, including entries the
	/// caller put there earlier.
	/// </summary>
	public void SpawnTargets(Stage stage, List<Target> outSpawnedTargets){
		var swapTopBottom = stage.canSwapTopBottom && Random.Range(0, 2) == 0;
		var swapLeftRight = stage.canSwapLeftRight && Random.Range(0, 2) == 0;
		
		SpawnTargets(swapTopBottom ? stage.topTargets : stage.bottomTargets, new Vector2(-1, -1), new Vector2(1, -1), stage.speed, outSpawnedTargets);
		SpawnTargets(swapLeftRight ? stage.leftTargets : stage.rightTargets, new Vector2(1, -1), new Vector2(1, 1), stage.speed, outSpawnedTargets);
		SpawnTargets(swapTopBottom ? stage.bottomTargets : stage.topTargets, new Vector2(1, 1), new Vector2(-1, 1), stage.speed, outSpawnedTargets);
		SpawnTargets(swapLeftRight ? stage.rightTargets : stage.leftTargets, new Vector2(-1, 1), new Vector2(-1, -1), stage.speed, outSpawnedTargets);
		_spawnedTargets.Clear();
		_spawnedTargets.AddRange(outSpawnedTargets);
   	}
	
	/// <summary>
	/// initialT picks a point along the side, and that point is normalized onto the circle.
	/// Example: on the bottom side, t=0.5 gives (0, -1) and t=0 the corner direction (-0.707,
	/// -0.707), both scaled by the radius.
	/// </summary>
	private void SpawnTargets(SpawnableTarget[] targets, Vector2 minT, Vector2 maxT, float speed, List<Target> outSpawnedTargets){
		if(targets == null)
			return;
		
		foreach(SpawnableTarget spawnableTarget in targets){
			Target target = null;
			if(spawnableTarget.typeTarget == Target.TargetType.RANDOM_BALL){
				target = Instantiate(SpinnyGunMode.GetRandomTarget(spawnableTarget.sizeTarget), transform);
			}
			else {
				target = Instantiate(spawnableTarget.oldPrefab, transform);
			}
			
			var initialT = Random.Range(spawnableTarget.minSpawn, spawnableTarget.maxSpawn);
			
			target.transform.localPosition = (Vector2.Lerp(minT, maxT, initialT)).normalized*_radiusCircle;
			if(!target.disableRotation){
				target.transform.rotation = Quaternion.LookRotation(target.transform.position - this.transform.position, target.transform.forward) * Quaternion.AngleAxis(-90, Vector3.right);
				
			}
			
			target.SetTrack(this, initialT, speed, _player);
			outSpawnedTargets.Add(target);
		}
	}

	/// <summary>
	/// Tells a still-active bullet that it has left the track's trigger area.
	/// </summary>
	private void OnTriggerExit2D(Collider2D collider){
		if(collider.gameObject.activeInHierarchy)
			collider.GetComponent<Bullet>().NotifyTriggerExit(this.gameObject);
	}

}
