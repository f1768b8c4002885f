using UnityEngine;
using TMPro;
using UnityEngine.UI;

/// <summary>
/// Resizes a model per axis. The sliders hold millimetre offsets from the detected size, and the
/// texts and inputs show the resulting absolute size.
/// </summary>
public class Slideri : MonoBehaviour
{
    public Transform model;

    public Slider sliderX;
    public Slider sliderY;
    public Slider sliderZ;

    public TMP_Text textX;
    public TMP_Text textY;
    public TMP_Text textZ;

    public TMP_InputField inputX;
    public TMP_InputField inputY;
    public TMP_InputField inputZ;

    private float defaultX;
    private float defaultY;
    private float defaultZ;


    void Start()
    {
        if (model != null)
        {
            DetectModelSize();
            ResetScale();
        }
    }

    public void DetectModelSize()
    {
        if (model == null) return;

        MeshRenderer mr = model.GetComponentInChildren<MeshRenderer>();
        if (mr == null)
        {
            Debug.LogError("No MeshRenderer found on model!");
            return;
        }

        // Renderer bounds are in world space. The model's own scale is cleared first, as
        // ResetScale would, so a size left from earlier sizing is not taken for its natural size.
        model.localScale = Vector3.one;
        Vector3 size = mr.bounds.size;
        defaultX = size.x;
        defaultY = size.y;
        defaultZ = size.z;
    }

    public void UpdateScale()
    {
        if (model == null) return;

        // Actual size = default + slider offset
        float realX = defaultX + sliderX.value;
        float realY = defaultY + sliderY.value;
        float realZ = defaultZ + sliderZ.value;

        // Unity uses scale, so ratio = actualSize / originalSize
        float scaleX = realX / defaultX;
        float scaleY = realY / defaultY;
        float scaleZ = realZ / defaultZ;

        model.localScale = new Vector3(scaleX, scaleY, scaleZ);
        UpdateTexts(realX, realY, realZ);
    }

    /// <summary>
    /// Show 3D model dimensions (X, Y, Z in mm) on sliders and texts, sliders off.
    /// </summary>
    public void DisplayDimensionsOnly(Transform scanModel)
    {
        if (scanModel == null) return;
        MeshRenderer mr = scanModel.GetComponentInChildren<MeshRenderer>();
        if (mr == null) return;

        Vector3 size = mr.bounds.size;
        // The texts show the scan's world size directly rather than default plus offset, and the
        // sliders are zeroed.
        sliderX.value = 0f;
        sliderY.value = 0f;
        sliderZ.value = 0f;
        UpdateTexts(size.x, size.y, size.z);
    }

    private void UpdateTexts(float x, float y, float z)
    {
        textX.text = x.ToString("F1") + " mm";
        textY.text = y.ToString("F1") + " mm";
        textZ.text = z.ToString("F1") + " mm";

        inputX.text = x.ToString("F1");
        inputY.text = y.ToString("F1");
        inputZ.text = z.ToString("F1");
    }

    public void ResetScale()
    {
        sliderX.value = 0;
        sliderY.value = 0;
        sliderZ.value = 0;

        // With the sliders at zero, UpdateScale yields a scale of one and shows the default size.
        model.localScale = Vector3.one;
        UpdateScale();
    }

    // If the user types a size → update sliders
    public void InputXChanged(string value)
    {
        // Text that does not parse is ignored. Typing 200 with a default of 180 sets the slider to
        // 20, and Slider clamps it to its own min and max. Parsing uses the current culture, the
        // same one UpdateTexts formats with.
        if (float.TryParse(value, out float newX))
        {
            sliderX.value = newX - defaultX;
            UpdateScale();
        }
    }

    public void InputYChanged(string value)
    {
        if (float.TryParse(value, out float newY))
        {
            sliderY.value = newY - defaultY;
            UpdateScale();
        }
    }

    public void InputZChanged(string value)
    {
        if (float.TryParse(value, out float newZ))
        {
            sliderZ.value = newZ - defaultZ;
            UpdateScale();
        }
    }

    /// <summary>
    /// Set the model and update distance texts to its natural dimensions.
    /// Call this when switching between male/female.
    /// </summary>
    public void SetModel(Transform newModel)
    {
        model = newModel;
        // The size must be detected before ResetScale, because UpdateScale divides by the
        // defaults.
        DetectModelSize();
        ResetScale();
    }

    /// <summary>
    /// Default size X (mm).
    /// </summary>
    public float GetDefaultX() { return defaultX; }

    /// <summary>
    /// Default size Y (mm).
    /// </summary>
    public float GetDefaultY() { return defaultY; }

    /// <summary>
    /// Default size Z (mm).
    /// </summary>
    public float GetDefaultZ() { return defaultZ; }
}
