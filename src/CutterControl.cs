/*
 * Switches a strip effect on or off in the model's runtime material by setting shader float
 * properties, centred on a given Y value with a fixed half thickness.
 */
using UnityEngine;

public class CutterControl : MonoBehaviour
{
    [Header("References")]
    public RuntimeSTLModel model;

    [Header("Strip settings")]
    public float stripHalfThickness = 5f;

    /// <summary>
    /// Does nothing until both the model and its runtime material exist.
    /// </summary>
    public void SetStripY(float value)
    {
        if (model == null) return;

        Material mat = model.GetRuntimeMaterial();
        if (mat == null) return;

        mat.SetFloat("_EnableStrip", 1f);
        mat.SetFloat("_StripCenterY", value);
        mat.SetFloat("_StripHalfThickness", stripHalfThickness);
    }

    public void DisableStrip()
    {
        if (model == null) return;

        Material mat = model.GetRuntimeMaterial();
        if (mat == null) return;

        mat.SetFloat("_EnableStrip", 0f);
    }
}
