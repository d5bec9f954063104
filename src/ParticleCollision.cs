/*
 * Puts out fires hit by this particle system. For each collision Unity reports against another
 * object, it refills a reused event list and calls Extinguish on any collided component that has
 * ExtinguishableFire.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParticleCollision : MonoBehaviour 
{
	private ParticleSystem m_ParticleSystem;	
	private List<ParticleCollisionEvent> m_CollisionEvents = new List<ParticleCollisionEvent>();

	private void Start()
	{
		m_ParticleSystem = GetComponent<ParticleSystem>();
	}

	/// <summary>
	/// Unity calls this only when the system's collision module is set to send collision messages.
	/// </summary>
	private void OnParticleCollision(GameObject other)
	{
        int numberOfCollisions = m_ParticleSystem.GetCollisionEvents(other, m_CollisionEvents);

        for (int i = 0; i < numberOfCollisions; i++)
        {
            Component collidedWith = m_CollisionEvents[i].colliderComponent;
            ExtinguishableFire fire = collidedWith.GetComponent<ExtinguishableFire>();

            if (fire != null)
            {
                fire.Extinguish();
            }
        }
    }
}
