/*
 * Spins a wheel every physics step: the body turns through its Rigidbody2D with speed capped at
 * 170, while a separate visual wheel turns uncapped. A coroutine started in Start copies the
 * player's wheel rotation speed into speed every 0.1 seconds, and FixedUpdate reads it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Crusher
{
    public class WheelRotator : MonoBehaviour
    {
        public GameObject visualWheel;
        public float speed = 1.0f;
        public float TurboModifier { get; set; } = 1.0f;
        public float leftModifier = 1.0f;

        private Rigidbody2D rigidbody;

        private void Start()
        {
            rigidbody = GetComponent<Rigidbody2D>();

            // Direction is fixed once here from the starting sign of speed.
            if (speed < 0) leftModifier = -1;

            StartCoroutine(CheckPlayerStats());
        }

        private void FixedUpdate()
        {
            const float maximumSpeed = 170;

            float correctedSpeed = Mathf.Min(speed, maximumSpeed);
            float step = Time.deltaTime * leftModifier * TurboModifier;
            // With speed 200, both modifiers at 1 and a 0.02 second step, the visual wheel turns 4
            // degrees and the body 3.4.
            visualWheel.transform.Rotate(0, 0, step * speed);

            rigidbody.MoveRotation(rigidbody.rotation + step * correctedSpeed);
        }

        private IEnumerator CheckPlayerStats()
        {
            while (true)
            {
                float currentSpeed = speed;
                float playerSpeed = Core.Player.Instance.Wheel.RotationSpeed;

                float diff = Mathf.Abs(currentSpeed - playerSpeed);

                // Small differences are ignored, so speed only changes when the player's value
                // moves by more than 0.01.
                if (diff > 0.01f)
                {
                    speed = playerSpeed;
                }

                yield return new WaitForSeconds(0.1f);
            }
        }
    }
}
