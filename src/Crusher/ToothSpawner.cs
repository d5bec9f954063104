/*
 * Builds the teeth around a wheel as two sets that share one random angle offset. Visual teeth are
 * parented to visualWheel, have their colliders disabled and are registered with the parent
 * WheelHolder. Up to six invisible physical teeth are parented to this object with their renderers
 * turned off. Init has to be called to find the WheelHolder, build the teeth and start a 0.1 s
 * poll of Player.Instance.Wheel that rebuilds on any count or size change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Crusher.Core;

namespace Crusher
{
    public class ToothSpawner : MonoBehaviour
    {
        public GameObject visualWheel;
        public GameObject tooth;
        public float toothSize = 1;
        public bool left = true;
        public int toothSetup;
        private WheelHolder _WheelParent;
        private List<GameObject> currentTooths = new List<GameObject>();

        public void Init()
        {
            // GetComponentInParent also searches this object itself. SetupTooths uses the holder,
            // so Init must come first.
            _WheelParent = gameObject.transform.GetComponentInParent<WheelHolder>();
            SetupTooths();
            StartCoroutine(CheckPlayerStats());
        }

        IEnumerator CheckPlayerStats()
        {
            while (true)
            {
                var currentToothCount = toothSetup;
                var playerToothCount = Player.Instance.Wheel.ToothCount;
                if (currentToothCount != playerToothCount)
                {                    
                    toothSetup = playerToothCount;
                    SetupTooths();
                }

                var currentToothSize = toothSize;
                var playerToothSize = Player.Instance.Wheel.ToothSize;
                if (System.Math.Abs(currentToothSize - playerToothSize) > 0.001f)
                {
                    toothSize = playerToothSize;
                    SetupTooths();
                }

                yield return new WaitForSeconds(0.1f);
            }
        }

        public void SetupTooths()
        {
            // currentTooths holds both the visual and the physical sets, so both are destroyed
            // here. The holder's own list is cleared separately.
            foreach (var tooth in currentTooths)
            {
                Destroy(tooth);
            }
            _WheelParent.ClearTeethCollection();
            currentTooths.Clear();

            // One random offset between 0 and 25 degrees is used by both loops, so the first
            // physical tooth lines up with the first visual tooth.
            float offset = Random.Range(0f, 25f);
            for (var i = 0; i < toothSetup; ++i)
            {
                // Teeth are spread evenly from the offset. With 8 teeth and an offset of 10, the
                // angles are 10, 55, 100 and so on, in 45-degree steps.
                var angle = offset + 360f / toothSetup * i;

                // Rotating by −angle about z matches PlaceCircle's clockwise-from-up placement, so
                // each tooth is turned to its position on the ring.
                var newTooth = Instantiate(tooth, PlaceCircle(gameObject.transform.position, 1.42f, angle), Quaternion.AngleAxis(-angle, new Vector3(0, 0, 1)));
                var scale = newTooth.transform.localScale;
                newTooth.transform.localScale = new Vector3(scale.x, scale.y * toothSize, scale.z);
                newTooth.transform.parent = visualWheel.transform;
                newTooth.GetComponent<BoxCollider2D>().enabled = false;
                newTooth.GetComponent<SpriteRenderer>().flipX = left;
                currentTooths.Add(newTooth);
                _WheelParent.AddTooth(newTooth.GetComponent<SpriteRenderer>());
            }

            // Collider teeth are capped at six. For example, 10 visual teeth get 6 physical ones
            // 60 degrees apart, while 4 visual teeth get 4 that match them.
            int phisycalTooths = toothSetup > 6 ? 6 : toothSetup;
            for (var i = 0; i < phisycalTooths; ++i)
            {
                var angle = offset + 360f / phisycalTooths * i;

                var newTooth = Instantiate(tooth, PlaceCircle(gameObject.transform.position, 1.42f, angle), Quaternion.AngleAxis(-angle, new Vector3(0, 0, 1)));
                var scale = newTooth.transform.localScale;
                // The physical tooth's height scale is capped at 1.4, even when the visual teeth
                // grow larger.
                newTooth.transform.localScale = new Vector3(scale.x, scale.y * Mathf.Min(toothSize, 1.4f), scale.z);
                newTooth.transform.parent = gameObject.transform;
                newTooth.GetComponent<SpriteRenderer>().enabled = false;
                currentTooths.Add(newTooth);
            }
        }

        Vector3 PlaceCircle(Vector3 center, float radius, float ang)
        {
            Vector3 pos;
            // Sin is used for x and Cos for y, so angle 0 points straight up and angles go
            // clockwise. At 90 degrees the point is center + (radius, 0).
            pos.x = center.x + radius * Mathf.Sin(ang * Mathf.Deg2Rad);
            pos.y = center.y + radius * Mathf.Cos(ang * Mathf.Deg2Rad);
            pos.z = center.z;
            return pos;
        }
    }
}
