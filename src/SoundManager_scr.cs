using UnityEngine;

/// <summary>
/// Plays sound effect i of its clip list once through its AudioSource; kept across scenes.
/// </summary>
public class SoundManager_scr : MonoBehaviour
{
    public AudioClip[] SE;
    static SoundManager_scr instance;

    void Start()
    {
        instance = this;
        DontDestroyOnLoad(this);
    }

    public static void PlaySE(int i)
    {
        instance.GetComponent<AudioSource>().PlayOneShot(instance.SE[i]);
    }
}
