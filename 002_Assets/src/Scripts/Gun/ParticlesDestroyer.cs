/*
 * Destroys its object after overrideDuration when that value is positive, or else after the main
 * duration of the first ParticleSystem found in itself or its children. An override of zero or
 * less therefore needs such a ParticleSystem to be present.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ParticlesDestroyer : MonoBehaviour
{
    public float overrideDuration;
    private IEnumerator Start()
    {
        ParticleSystem particles = GetComponentInChildren<ParticleSystem>();

        yield return new WaitForSeconds(overrideDuration > 0 ? overrideDuration : particles.main.duration);
        
        Destroy(gameObject);
    }
}
