/*
 * Keeps one GameManager alive across scene loads, destroying any later copy in Awake, and loads
 * scenes by name with Application.LoadLevel.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager instance;

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void LoadScene(string sceneName)
    {
        Application.LoadLevel(sceneName);
    }
}
