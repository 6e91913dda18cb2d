/*
 * Waits one frame, then finds each rigidbody within a radius scaled by the particle multiplier and
 * applies one impulse explosion force to it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.Effects
{
    public class ExplosionPhysicsForce : MonoBehaviour
    {
        public float explosionForce = 4;

        private IEnumerator Start()
        {

            // wait one frame because some explosions instantiate debris which should then
            // be pushed by physics force
            yield return null; 

            float multiplier = GetComponent<ParticleSystemMultiplier>().multiplier;
            // Multiplier 1 gives radius 10 and upward modifier 1; multiplier 2 doubles radius,
            // force and lift.
            float r = 10 * multiplier;
            var cols = Physics.OverlapSphere(transform.position, r);
            // Several colliders can share one rigidbody; the list keeps each body once so it is
            // pushed only once.
            var rigidbodies = new List<Rigidbody>();
            foreach (var col in cols)
            {
                if (col.attachedRigidbody != null && !rigidbodies.Contains(col.attachedRigidbody))
                {
                    rigidbodies.Add(col.attachedRigidbody);
                }
            }
            foreach (var rb in rigidbodies)
            {
                rb.AddExplosionForce(explosionForce*multiplier, transform.position, r, 1*multiplier, ForceMode.Impulse);
            }
        }
    }
}
