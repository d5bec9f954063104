/*
 * Rocks the object about z in FixedUpdate between roughly +25 and -25 degrees. Euler z reads 0 to
 * 360, so the 192.5 split tells the positive side from the wrapped negative side, read as 335.
 */
using UnityEngine;

namespace Crusher.UI
{
    public class OreSlopeRotator : MonoBehaviour
    {
        private float direction = 1f;
        public float speed = 1f;

        void FixedUpdate()
        {
            transform.Rotate(new Vector3(0, 0, speed * Time.fixedDeltaTime * direction));
            if (transform.localRotation.eulerAngles.z >= 25f && transform.localRotation.eulerAngles.z < 180f + 12.5f)
            {
                direction = -1f;
            }
            else if (transform.localRotation.eulerAngles.z > 180f + 12.5f)
            {
                if(transform.localRotation.eulerAngles.z < 360f - 25f)
                {
                    direction = 1f;
                }
            }
        }
    }
}
