/*
 * Moves a press between two scene markers while the player holds a button, with steam effects and
 * a slider showing the remaining press time. onPress and onRelease set the hold flag and mirror it
 * into Player.PressWorking; Update reads it each frame, and all speeds and limits come from the
 * player's generator. A separate loop reveals the press canvas once the player has the press.
 */
using Crusher.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Crusher
{
    /// <summary>
    /// Hold-to-press: holding drains a PressTime budget and lowers the press at PressSpeed; releasing
    /// raises it three times faster and refills at PressRegen per second.
    /// </summary>
    public class PressController : MonoBehaviour
    {
        public GameObject press;
        public GameObject startPosition;
        public GameObject endPosition;
        public GameObject pressCanvas;
        public ParticleSystem leftSteam;
        public ParticleSystem rightSteam;
        public Slider pressProgress;
        public float speed = 1f;
        private bool pressHold = false;
        /// <summary>
        /// Starts at 10 s, but the first frame without holding clamps it to the generator's
        /// PressTime.
        /// </summary>
        private float pressTime = pressTotalTime;
        private float pressRegen = pressTotalTime;
        private float pressSpeed = 1f;
        private const float pressTotalTime = 10f;

        void Start()
        {
            StartCoroutine(CheckPressAvailable());
        }

        void Update()
        {
            // Distance per frame; for example speed 1 and PressSpeed 2 at 60 frames per second
            // move about 0.033 units each frame.
            float pressMovementSpeed = speed * Player.Instance.Generator.PressSpeed * Time.deltaTime;
            if (pressHold)
            {
                EnableParticles();
                if (!press.activeInHierarchy)
                {
                    press.SetActive(true);
                }

                if (pressTime < 0)
                {
                    pressTime = 0;
                }

                // Time drains only while the press is still moving, so resting at the end position
                // costs nothing.
                if (pressTime > 0 && press.transform.position != endPosition.transform.position)
                {
                    press.transform.position = Vector3.MoveTowards(press.transform.position, endPosition.transform.position, pressMovementSpeed);
                    pressTime = pressTime - Time.deltaTime;
                }
            }
            else
            {
                DisableParticles();
                if (press.activeInHierarchy)
                {
                    press.transform.position = Vector3.MoveTowards(press.transform.position, startPosition.transform.position, pressMovementSpeed * 3);
                    if (press.transform.position == startPosition.transform.position)
                    {
                        press.SetActive(false);
                    }
                }
                // Refill takes PressTime divided by PressRegen seconds from empty; PressTime 5 at
                // PressRegen 0.5 refills in 10 s.
                pressTime = pressTime + Time.deltaTime * Player.Instance.Generator.PressRegen;
                if (pressTime > Player.Instance.Generator.PressTime)
                {
                    pressTime = Player.Instance.Generator.PressTime;
                }
            }
            pressProgress.value = pressTime / Player.Instance.Generator.PressTime;
        }

        public void onPress()
        {
            Player.Instance.PressWorking = true;
            pressHold = true;
        }

        public void onRelease()
        {
            Player.Instance.PressWorking = false;
            pressHold = false;
        }

        /// <summary>
        /// Checks every 2 s and stops for good once the canvas is active, so it never hides the
        /// canvas again.
        /// </summary>
        IEnumerator CheckPressAvailable()
        {
            while (true)
            {
                if (pressCanvas.activeInHierarchy)
                {
                    break;
                }

                pressCanvas.SetActive(Player.Instance.PressAvailable);
                yield return new WaitForSeconds(2f);
            }
        }

        /// <summary>
        /// The emission module is a handle onto the particle system, so setting enabled on the
        /// local copy changes the system itself.
        /// </summary>
        private void EnableParticles()
        {
            var emission = leftSteam.emission;
            emission.enabled = true;
            var emissionR = rightSteam.emission;
            emissionR.enabled = true;
        }

        private void DisableParticles()
        {
            var emission = leftSteam.emission;
            emission.enabled = false;
            var emissionR = rightSteam.emission;
            emissionR.enabled = false;
        }
    }
}
