// The effect shown where a unit is hit (blood, sparks, fire): plays its particles at the hit point.
using UnityEngine;

public class DamageEffectPrefab : MonoBehaviour
{
    public void Make(Transform hitPoint, float damage)
    {
        transform.position = hitPoint.position;
        ParticleSystem particles = GetComponent<ParticleSystem>();
        if (particles != null)
        {
            particles.Play();
        }
    }
}
