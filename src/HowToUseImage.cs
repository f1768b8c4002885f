/*
 * Hides its own game object on start and offers show and hide calls for UI buttons.
 */
using UnityEngine;

public class HowToUseImage : MonoBehaviour
{
    void Start()
    {
        gameObject.SetActive(false);
    }

    public void ShowImage()
    {
        gameObject.SetActive(true);
    }

    public void HideImage()
    {
        gameObject.SetActive(false);
    }
}
