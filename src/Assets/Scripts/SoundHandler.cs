using System.Collections;
using UnityEngine;

// Sounds of the board's pieces, played through SFXManager so the sound setting is kept.
public class SoundHandler : MonoBehaviour
{
    public static SoundHandler instance;

    // the cascade hit sound, played for each cleared element
    public AudioSource particleHitContainer;

    // playback point of the cascade sound, deeper into a cascade
    [HideInInspector]
    public float playback = 0f;
    // time a cleared element's particle takes, which the cascade sound follows
    [HideInInspector]
    public float particleSoundSpeed = 0f;

    // hidden gem sounds still playing
    [HideInInspector]
    public int gemSoundCounter = 0;
    public float gemSoundTime = 0.5f;

    private void Awake()
    {
        instance = this;
    }

    // the hit on a hidden crystal or gem
    public void TriggerParticularHit(TileType type)
    {
        SFXManager.instance.PlaySFX(Clip.Clear);
    }

    // a hidden gem is found; plays once while its sound lasts
    public void TriggerHiddenGems(TileType type)
    {
        SFXManager.instance.PlaySFX(Clip.TileMerge);
        StartCoroutine(GemSound());
    }

    IEnumerator GemSound()
    {
        gemSoundCounter++;
        yield return new WaitForSeconds(gemSoundTime);
        gemSoundCounter--;
    }

    // the sound of a special tile's operation
    public void TriggerSpecialOperation(TileType type)
    {
        switch (type)
        {
            case TileType.BUTTERFLY:
                SFXManager.instance.PlaySFX(Clip.SpecialButterflyClear);
                break;
            case TileType.CANDY:
                SFXManager.instance.PlaySFX(Clip.SpecialCandyClear);
                break;
            case TileType.WHIRLPOOL:
                SFXManager.instance.PlaySFX(Clip.SpecialWhirlpoolClear);
                break;
            default:
                SFXManager.instance.PlaySFX(Clip.SpecialRestClear);
                break;
        }
    }
}
