using System.Collections;
using UnityEngine;
using UnityEngine.UI;

// Full screen effects of the big combinations.
public class ScreenFxHandler : MonoBehaviour
{
    public static ScreenFxHandler instance;

    // white image over the screen
    public Image flashImage;
    // effect that sweeps over the board
    public GameObject waveEffect;
    public float waveSpeed = 10f;

    private void Awake()
    {
        instance = this;
    }

    // the screen flashes white and fades back over the given time
    public void Flash(float duration)
    {
        StartCoroutine(FlashFade(duration));
    }

    IEnumerator FlashFade(float duration)
    {
        flashImage.gameObject.SetActive(true);

        float time = 0f;
        while (time < duration)
        {
            time += Time.deltaTime;
            flashImage.color = new Color(1f, 1f, 1f, 1f - time / duration);
            yield return null;
        }

        flashImage.gameObject.SetActive(false);
    }

    // a wave sweeps over the board from its left column to its right one
    public IEnumerator HPWaveLeftRight()
    {
        Vector3 left = BoardManager.instance.tiles[0, BoardManager.instance.ySize / 2].transform.position;
        Vector3 right = BoardManager.instance.tiles[BoardManager.instance.xSize - 1, BoardManager.instance.ySize / 2].transform.position;

        waveEffect.transform.position = left;
        waveEffect.SetActive(true);

        while (waveEffect.transform.position != right)
        {
            waveEffect.transform.position = Vector3.MoveTowards(waveEffect.transform.position, right, waveSpeed * Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }

        waveEffect.SetActive(false);
    }
}
