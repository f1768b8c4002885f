/*
 * Waits loadTime seconds after Start, then replaces the current scene with the one named by
 * mainSceneName.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class IntroSceneLoader : MonoBehaviour
{
    public float loadTime = 3.6f; // Adjust to match logo animation
    public string mainSceneName = "Main";

    void Start()
    {
        // Invoke runs on scaled time, so a time scale of zero would hold the intro.
        Invoke(nameof(LoadMain), loadTime);
    }

    void LoadMain()
    {
        SceneManager.LoadScene(mainSceneName);
    }
}
