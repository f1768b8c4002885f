using UnityEngine;
using UnityEngine.UI;

public class SectionCutController : MonoBehaviour
{
    public Slider cutYSlider;         // Slider to control cut height
    public Transform center;          // Head center reference
    public Material[] cutMaterials;   // Materials to update (both models if needed)
    private void Start()
    {
        // Applies the slider's starting value once. Later changes need UpdateCut called from the
        // slider's event.
        UpdateCut();
    }
    public void UpdateCut()
    {
        float cutY = cutYSlider.value;        // slider value = cut height
        float centerY = center.position.y;    // center of helmet

        // Update all materials
        foreach (var mat in cutMaterials)
        {
            // Empty array slots are skipped.
            if (mat == null) continue;
            mat.SetFloat("_CutOffset", cutY);
            mat.SetFloat("_CenterY", centerY);
        }
    }


}
