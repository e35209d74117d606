using UnityEngine;

// Plays the board's sounds by name: each sound is a child object with its AudioSource.
public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;

    private void Awake()
    {
        instance = this;
    }

    public void PlaySound(string soundName)
    {
        // An unset preference reads as an empty string and counts as sound on; otherwise only the
        // stored string "true" plays.
        if (string.IsNullOrEmpty(PlayerPrefs.GetString("isSoundON")) || PlayerPrefs.GetString("isSoundON").Equals("true"))
        {
            // soundName must be a direct child with an AudioSource, or this call throws.
            transform.Find(soundName).GetComponent<AudioSource>().Play();
        }
    }
}
