/*
 * Each frame, stops the Unity particle system on the same object once it is no longer alive.
 */
using UnityEngine;

public class ParticleSystem : MonoBehaviour
{
    UnityEngine.ParticleSystem ps;

    public ParticleSystem() { }

    public void Awake()
    {
        ps = GetComponent<UnityEngine.ParticleSystem>();
    }

    public void Update()
    {

        if (ps && !ps.IsAlive())
        {
            ps.Stop();
        }

    }
}
