/*
 * SpawnAndMove starts a coroutine that reads both spot positions, then spawns copies of the prefab
 * under _canvas one per interval, each running its own Move coroutine that lerps it to the target
 * and destroys it. Each call picks scaled or unscaled time, so the flight can run while game time
 * is paused.
 */
using System;
using System.Collections;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    // Flies items (coins, XP) from one UI spot to another.
    public class UIAnimationsManager : SingletonMB<UIAnimationsManager>
    {
        public class AnimationParameters
        {
            public int amount;
            public AnimationSpotsEnum from;
            public AnimationSpotsEnum to;
            public RectTransform prefab;

            public AnimationParameters(int amount, AnimationSpotsEnum from, AnimationSpotsEnum to, RectTransform prefab)
            {
                this.amount = amount;
                this.from = from;
                this.to = to;
                this.prefab = prefab;
            }
        }

        [Serializable]
        public struct AnimationSpot
        {
            public AnimationSpotsEnum spot;
            public RectTransform transform;
        }

        [SerializeField] private AnimationSpot[] _spots;
        [SerializeField] private RectTransform _canvas;
        [SerializeField] private int _capNbrItems = 20;
        [SerializeField] private float _secondsBetweenSpawns = 0.05f;
        [SerializeField] private float _moveDuration = 0.5f;

        public void SpawnAndMove(AnimationParameters parameters, bool useUnscaledTime)
        {
            StartCoroutine(SpawnThenMove(parameters, useUnscaledTime));
        }

        private Vector3 GetSpotPosition(AnimationSpotsEnum spot)
        {
            // Each spot passed in must be listed in _spots; when several entries share a spot, the
            // first is used.
            return Array.Find(_spots, s => s.spot == spot).transform.position;
        }

        private IEnumerator SpawnThenMove(AnimationParameters parameters, bool useUnscaledTime)
        {
            // Read once, so spots that move during the flight do not change the path.
            Vector3 from = GetSpotPosition(parameters.from);
            Vector3 to = GetSpotPosition(parameters.to);
            // Example with a cap of 20: an amount of 150 spawns 20 items, an amount of 0 or less
            // spawns none.
            int count = Mathf.Min(parameters.amount, _capNbrItems);

            for (int i = 0; i < count; i++)
            {
                if (useUnscaledTime)
                {
                    // The wait comes before each spawn: at 0.05 s, 20 items appear over 1 second,
                    // the first after 0.05 s.
                    yield return new WaitForSecondsRealtime(_secondsBetweenSpawns);
                }
                else
                {
                    yield return new WaitForSeconds(_secondsBetweenSpawns);
                }

                RectTransform item = Instantiate(parameters.prefab, _canvas);
                item.position = from;
                StartCoroutine(Move(item, from, to, useUnscaledTime));
            }
        }

        private IEnumerator Move(RectTransform item, Vector3 from, Vector3 to, bool useUnscaledTime)
        {
            // t grows by frame time over the duration: at 60 fps and 0.5 s that is about 0.033 a
            // frame, about 30 frames; the loop stops before t reaches 1.
            for (float t = 0f; t < 1f; t += (useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) / _moveDuration)
            {
                item.position = Vector3.Lerp(from, to, t);
                yield return null;
            }

            Destroy(item.gameObject);
        }
    }
}
