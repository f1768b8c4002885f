/*
 * Reloads the active scene by its name, which resets all of its state, and quits the application;
 * both methods are public so UI events can call them.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AppManager : MonoBehaviour
{
    public void RestartCurrentScene()
    {
        string currentSceneName = SceneManager.GetActiveScene().name;
        // LoadScene finishes loading on the next frame, so the log line below still runs in the
        // current scene.
        SceneManager.LoadScene(currentSceneName);
        Debug.Log("Restart scene: " + currentSceneName + " - Svi podaci resetirani.");
    }

    public void QuitApplication()
    {
        // Application.Quit does nothing in the editor.
        Application.Quit();
        Debug.Log("Aplikacija je zatvorena/Play Mode zaustavljen.");
    }
}
