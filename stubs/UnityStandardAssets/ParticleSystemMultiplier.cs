// Stand-in for Unity Standard Assets' ParticleSystemMultiplier: only the field ExplosionPhysicsForce reads.
using UnityEngine;

namespace UnityStandardAssets.Effects
{
    public class ParticleSystemMultiplier : MonoBehaviour
    {
        public float multiplier = 1;
    }
}
