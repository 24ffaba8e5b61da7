// Stand-in for Standard Assets' ParticleSystemMultiplier (scale factor of an effect's particle systems).
using UnityEngine;

public class ParticleSystemMultiplier : MonoBehaviour
{
    public float multiplier = 1;
}
