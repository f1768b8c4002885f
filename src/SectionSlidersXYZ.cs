/*
 * Maps three slider values, clamped by Lerp to the range 0 to 1, onto world-space cut positions of
 * a section-plane controller, one per axis. Start resets every slider to zero without firing its
 * events, then applies all three cuts once. After that, each slider handler updates only its own
 * axis.
 */
using UnityEngine;
using UnityEngine.UI;

public class SectionSlidersXYZ : MonoBehaviour
{
    public SectionPlaneController sectionPlaneController;

    [Header("Sliders")]
    public Slider sliderX;
    public Slider sliderY;
    public Slider sliderZ;

    [Header("World-space ranges")]
    public float minX = -200f;
    public float maxX = 200f;
    public float minY = -200f;
    public float maxY = 200f;
    public float minZ = -200f;
    public float maxZ = 200f;

    private void Start()
    {
        if (sliderX != null)
            sliderX.SetValueWithoutNotify(0.0f);
        if (sliderY != null)
            sliderY.SetValueWithoutNotify(0.0f);
        if (sliderZ != null)
            sliderZ.SetValueWithoutNotify(0.0f);
        ApplyAllCuts();
    }

    private void ApplyAllCuts()
    {
        OnSliderX();
        OnSliderY();
        OnSliderZ();
    }

    public void OnSliderX()
    {
        if (sectionPlaneController == null || sliderX == null) return;
        float t = sliderX.value;
        // X runs from max to min, the reverse of Y and Z. With the default ±200 range, 0 gives 200
        // and 0.25 gives 100.
        sectionPlaneController.cutX = Mathf.Lerp(maxX, minX, t);
    }

    public void OnSliderY()
    {
        if (sectionPlaneController == null || sliderY == null) return;
        float t = sliderY.value;
        // A value of 0 gives minY, so with the defaults Start leaves the Y cut at -200.
        sectionPlaneController.cutY = Mathf.Lerp(minY, maxY, t);
    }

    public void OnSliderZ()
    {
        if (sectionPlaneController == null || sliderZ == null) return;
        float t = sliderZ.value;
        sectionPlaneController.cutZ = Mathf.Lerp(minZ, maxZ, t);
    }
}
