/*
 * Plays sound effects through a static instance that survives scene loads; sound stays on unless
 * the stored "isSoundON" preference holds something other than "true".
 */
using UnityEngine;

public class SFXManager : MonoBehaviour
{
    public static SFXManager instance;
    AudioSource[] sfx;
    private void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
    }

    void Start()
    {
        instance = GetComponent<SFXManager>();
        sfx = GetComponents<AudioSource>();
        if (string.IsNullOrEmpty(PlayerPrefs.GetString("isSoundON")))
        {
            PlayerPrefs.SetString("isSoundON", "true");
        }
    }

    public void PlaySFX(Clip audioClip)
    {
        if (string.IsNullOrEmpty(PlayerPrefs.GetString("isSoundON")) || PlayerPrefs.GetString("isSoundON").Equals("true"))
        {
            // The Clip value's integer picks one of this object's AudioSource components by
            // position.
            sfx[(int)audioClip].Play();
        }
    }
}
