using UnityEngine;

/// <summary>
/// The burner's blast effect.
/// </summary>
public class Explode_scr : MonoBehaviour
{
    public void PlayExplode()
    {
        GetComponent<ParticleSystem>().Play();
    }
}
