/*
 * Destroys its own GameObject five seconds after it starts, using a coroutine Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ImpactEffect : MonoBehaviour
{
   private IEnumerator Start()
   {
      yield return new WaitForSeconds(5.0f);
      SelfDestroy();
   }

   void SelfDestroy()
   {
      if (gameObject != null)
         Destroy(gameObject);
   }
}
