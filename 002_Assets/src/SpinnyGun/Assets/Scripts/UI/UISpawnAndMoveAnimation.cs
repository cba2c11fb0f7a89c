/*
 * Spawns copies of a prefab one after another at a given point, up to a cap, and moves each copy
 * to a destination over a fixed time before destroying it. SpawnAndMove starts the spawning
 * coroutine, which starts one Move coroutine per copy, so the copies fly at the same time. The
 * start point is either a UI world position or, with useCamera, a world position turned into
 * anchored coordinates relative to the main camera.
 */
using System.Collections;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    // Items (the XP icons) spawned at a position fly to a destination, then disappear.
    public class UISpawnAndMoveAnimation : MonoBehaviour
    {
        [SerializeField] private RectTransform _prefab;
        [SerializeField] private RectTransform _destination;
        [SerializeField] private int _capNbrItems = 20;
        [SerializeField] private float _secondsBetweenSpawns = 0.05f;
        [SerializeField] private float _moveDuration = 0.5f;

        /// <param name="useCamera">Should the camera's position be substracted from the world position.</param>
        public void SpawnAndMove(int amount, Vector3 initialPosition, bool useCamera = false)
        {
            if (gameObject.activeInHierarchy)
            {
                // A coroutine cannot start on an inactive object, so nothing spawns while the
                // animation is hidden; an amount of 35 with the default cap spawns 20 items.
                StartCoroutine(SpawnThenMove(Mathf.Min(amount, _capNbrItems), initialPosition, useCamera));
            }
        }

        private IEnumerator SpawnThenMove(int count, Vector3 initialPosition, bool useCamera)
        {
            for (int i = 0; i < count; i++)
            {
                yield return new WaitForSeconds(_secondsBetweenSpawns);

                RectTransform item = Instantiate(_prefab, transform);

                if (useCamera)
                {
                    Camera camera = Camera.main;
                    item.anchoredPosition = (initialPosition - camera.transform.position) * (960f / camera.orthographicSize);
                }
                else
                {
                    item.position = initialPosition;
                }

                StartCoroutine(Move(item));
            }
        }

        private IEnumerator Move(RectTransform item)
        {
            Vector3 start = item.position;

            // If the object is deactivated, the loop stops early and the item is destroyed before
            // it reaches the destination.
            for (float t = 0f; t < 1f && gameObject.activeInHierarchy; t += Time.deltaTime / _moveDuration)
            {
                item.position = Vector3.Lerp(start, _destination.position, t);
                yield return null;
            }

            Destroy(item.gameObject);
        }
    }
}
