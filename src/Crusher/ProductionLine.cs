/*
 * Runs a conveyor of collector teeth. Rigidbody clones of a template tooth move right each physics
 * step and wrap back to the start marker once they pass the end marker. A coroutine polls
 * Player.Instance.ProductionLine every 0.1 s: a change in count or size rebuilds every tooth,
 * while a change in speed is just stored, since FixedUpdate reads it each step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Crusher.Core;

namespace Crusher
{
    public class ProductionLine : MonoBehaviour
    {
        public GameObject collectorTooth;
        public GameObject startPosition;
        public GameObject endPosition;
        public GameObject generatePosition;

        /// <summary>
        /// Rigidbodies of the spawned clones. The clones belong to this component and are destroyed
        /// on every rebuild.
        /// </summary>
        private List<Rigidbody2D> collectorTooths = new List<Rigidbody2D>();
        public int toothCount = 1;
        public float toothSpeed = 1;
        public float toothDelay = 1;
        public float toothSize = 1;

        void Start()
        {
            SetupCollectorTooths();
            StartCoroutine(CheckPlayerStats());
        }

        void FixedUpdate()
        {
            // Movement is skipped while any marker or the template is unset.
            if (collectorTooth != null && startPosition != null && endPosition != null)
            {
                foreach (var tooth in collectorTooths)
                {
                    // Inside FixedUpdate, Time.deltaTime gives the fixed step, so each tooth moves
                    // toothSpeed units per second of physics time.
                    tooth.MovePosition(tooth.position + Vector2.right * toothSpeed * Time.deltaTime);
                    // A tooth that passes the end marker is put back at the start, so the row
                    // loops forever with a fixed count. The queued move is replaced too, as the
                    // last MovePosition before the physics step wins over the teleport.
                    if (tooth.transform.position.x >= endPosition.transform.position.x)
                    {
                        tooth.transform.position = startPosition.transform.position;
                        tooth.MovePosition(startPosition.transform.position);
                    }
                }
            }
        }

        IEnumerator CheckPlayerStats()
        {
            while (true)
            {
                var currentToothCount = toothCount;
                var playerTooths = Player.Instance.ProductionLine.ToothCount;
                if (currentToothCount != playerTooths)
                {
                    // Any change in count rebuilds the whole row, so the spacing is recomputed for
                    // the new count.
                    toothCount = playerTooths;
                    SetupCollectorTooths();
                }

                var currentToothSpeed = toothSpeed;
                var playerToothSpeed = Player.Instance.ProductionLine.Speed;
                // The 0.001 tolerance stops tiny float differences from counting as a change.
                // Speed needs no rebuild because FixedUpdate reads it live.
                if (System.Math.Abs(currentToothSpeed - playerToothSpeed) > 0.001f)
                {
                    toothSpeed = playerToothSpeed;
                }

                var currentToothSize = toothSize;
                var playerToothSize = Player.Instance.ProductionLine.ToothSize;
                if (System.Math.Abs(currentToothSize - playerToothSize) > 0.001f)
                {
                    toothSize = playerToothSize;
                    // Size is only applied at spawn time, so a new size needs a full rebuild.
                    SetupCollectorTooths();
                }

                yield return new WaitForSeconds(0.1f);
            }
        }

        private void SetupCollectorTooths()
        {
            foreach (var tooth in collectorTooths)
            {
                // The old clones are destroyed before the list is cleared, so no teeth are left
                // over after a rebuild.
                Destroy(tooth.gameObject);
            }
            collectorTooths.Clear();

            // Spacing is (start − end) / count. With start x at −5, end x at 5 and a count of 4,
            // distance.x is −2.5, so the teeth spawn at generatePosition x, x−2.5, x−5 and x−7.5.
            var distance = (startPosition.transform.position - endPosition.transform.position) / toothCount;
            
            // With a count of zero the loop spawns nothing, and the row stays empty.
            for (int i = 0; i < toothCount; i++)
            {
                var toothSpawnPosition = new Vector3(generatePosition.transform.position.x + distance.x * i, generatePosition.transform.position.y, generatePosition.transform.position.z);
                var newTooth = Instantiate(collectorTooth, toothSpawnPosition, Quaternion.identity);

                var scale = newTooth.transform.localScale;
                // Only the height is scaled by toothSize. Width and depth keep the template's
                // values.
                newTooth.transform.localScale = new Vector3(scale.x, scale.y * toothSize, scale.z);
                // The clone is activated explicitly, so the template itself can stay inactive in
                // the scene.
                newTooth.SetActive(true);
                collectorTooths.Add(newTooth.GetComponent<Rigidbody2D>());
            }
        }

    }
}
