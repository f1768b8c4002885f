/*
 * Holds the move, rotate and scale values for the loaded helmet and reapplies them to its pivot
 * every frame. The values come from three kinds of UI events: slider changes, typed text and nudge
 * buttons. Each handler writes the field and then mirrors it into the other widget, so the slider
 * and the text stay in step. Scale values are clamped to at least 0.01, while move and rotation
 * are not limited here. ResetTransforms returns every value and widget to identity, and the loader
 * calls it after each import.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class HelmetTransformController : MonoBehaviour
{
    [Header("References")]
    public HelmetLoader helmetLoader;

    /// <summary>
    /// Re-read from the loader every frame, so a newly imported helmet is picked up without any
    /// extra call.
    /// </summary>
    GameObject helmet;

    // Slider values
    public float moveX, moveY, moveZ;
    public float rotX, rotY, rotZ;

    public float baseScaleX = 1f;
    public float baseScaleY = 1f;
    public float baseScaleZ = 1f;
    public float uniformScale = 1f;

    // ---------------- SLIDERS ----------------
    public Slider sliderX, sliderY, sliderZ;
    public Slider sliderRotX, sliderRotY, sliderRotZ;
    public Slider sliderScaleX, sliderScaleY, sliderScaleZ;
    public Slider sliderUniformScale;

    // ---------------- INPUT FIELDS ----------------
    public TMP_InputField inputX, inputY, inputZ;
    public TMP_InputField inputRotX, inputRotY, inputRotZ;
    public TMP_InputField inputScaleX, inputScaleY, inputScaleZ;
    public TMP_InputField inputUniformScale;

    void Update()
    {
        if (helmetLoader == null) return;

        helmet = helmetLoader.GetCurrentHelmet();
        if (helmet == null) return;

        // Example: moveX of 5 places the pivot at local X of -5, because the X axis is mirrored
        // here.
        helmet.transform.localPosition =
            new Vector3(-moveX, moveY, moveZ);

        // Unity's Euler applies the Z, then X, then Y rotations; rotY is negated in the same way
        // as moveX.
        helmet.transform.localRotation =
            Quaternion.Euler(
                rotX,     // X rotation
                -rotY,     // Y rotation
                rotZ      // Z rotation
            );

        // Per-axis scale times the uniform scale; example: baseScaleX 2 with uniformScale 0.5
        // gives an X scale of 1.
        Vector3 finalScale = new Vector3(
            baseScaleX * uniformScale,
            baseScaleY * uniformScale,
            baseScaleZ * uniformScale
        );

        helmet.transform.localScale = finalScale;
    }

    // =========================================================
    // MOVE
    // =========================================================

    public void OnMoveXSlider(float v) { moveX = v; SetText(inputX, v, "F1"); }
    public void OnMoveYSlider(float v) { moveY = v; SetText(inputY, v, "F1"); }
    public void OnMoveZSlider(float v) { moveZ = v; SetText(inputZ, v, "F1"); }

    /// <summary>
    /// Text callbacks ignore text that does not parse, leaving both the value and the slider
    /// unchanged.
    /// </summary>
    public void OnMoveXInput(string v) { SetFromInput(v, ref moveX, sliderX); }
    public void OnMoveYInput(string v) { SetFromInput(v, ref moveY, sliderY); }
    public void OnMoveZInput(string v) { SetFromInput(v, ref moveZ, sliderZ); }

    /// <summary>
    /// d acts as a direction multiplied by a step of 1, so -1 moves one unit back.
    /// </summary>
    public void NudgeMoveX(float d) { Nudge(ref moveX, d, sliderX, inputX, 1f, "F1"); }
    public void NudgeMoveY(float d) { Nudge(ref moveY, d, sliderY, inputY, 1f, "F1"); }
    public void NudgeMoveZ(float d) { Nudge(ref moveZ, d, sliderZ, inputZ, 1f, "F1"); }

    // =========================================================
    // ROTATION
    // =========================================================

    public void OnRotXSlider(float v) { rotX = v; SetText(inputRotX, v, "F1"); }
    public void OnRotYSlider(float v) { rotY = v; SetText(inputRotY, v, "F1"); }
    public void OnRotZSlider(float v) { rotZ = v; SetText(inputRotZ, v, "F1"); }

    public void OnRotXInput(string v) { SetFromInput(v, ref rotX, sliderRotX); }
    public void OnRotYInput(string v) { SetFromInput(v, ref rotY, sliderRotY); }
    public void OnRotZInput(string v) { SetFromInput(v, ref rotZ, sliderRotZ); }

    /// <summary>
    /// Rotation nudges step by one degree per unit of d.
    /// </summary>
    public void NudgeRotX(float d) { Nudge(ref rotX, d, sliderRotX, inputRotX, 1f, "F1"); }
    public void NudgeRotY(float d) { Nudge(ref rotY, d, sliderRotY, inputRotY, 1f, "F1"); }
    public void NudgeRotZ(float d) { Nudge(ref rotZ, d, sliderRotZ, inputRotZ, 1f, "F1"); }

    // =========================================================
    // SCALE
    // =========================================================

    public void OnScaleXSlider(float v)
    {
        // The clamp keeps scale at 0.01 or above, so a slider at 0 or below cannot collapse or
        // invert the helmet.
        baseScaleX = ClampScale(v);
        SetText(inputScaleX, baseScaleX, "F3");
    }

    public void OnScaleYSlider(float v)
    {
        baseScaleY = ClampScale(v);
        SetText(inputScaleY, baseScaleY, "F3");
    }

    public void OnScaleZSlider(float v)
    {
        baseScaleZ = ClampScale(v);
        SetText(inputScaleZ, baseScaleZ, "F3");
    }

    public void OnScaleXInput(string v)
    {
        SetScaleFromInput(v, ref baseScaleX, sliderScaleX);
    }

    public void OnScaleYInput(string v)
    {
        SetScaleFromInput(v, ref baseScaleY, sliderScaleY);
    }

    public void OnScaleZInput(string v)
    {
        SetScaleFromInput(v, ref baseScaleZ, sliderScaleZ);
    }

    /// <summary>
    /// Scale nudges move by 0.01 per unit of d and show three decimals.
    /// </summary>
    public void NudgeScaleX(float d) { NudgeScale(ref baseScaleX, d, sliderScaleX, inputScaleX); }
    public void NudgeScaleY(float d) { NudgeScale(ref baseScaleY, d, sliderScaleY, inputScaleY); }
    public void NudgeScaleZ(float d) { NudgeScale(ref baseScaleZ, d, sliderScaleZ, inputScaleZ); }

    // =========================================================
    // UNIFORM SCALE
    // =========================================================

    public void OnUniformScaleSlider(float v)
    {
        uniformScale = ClampScale(v);
        SetText(inputUniformScale, uniformScale, "F3");
    }

    public void OnUniformScaleInput(string v)
    {
        // Parsed with the current culture's number format; the clamped value goes to the slider,
        // but the typed text is not rewritten here.
        if (float.TryParse(v, out float val))
        {
            uniformScale = ClampScale(val);
            if (sliderUniformScale != null)
                sliderUniformScale.value = uniformScale;
        }
    }

    public void NudgeUniformScale(float d)
    {
        // Example: uniformScale 1 nudged with d = -1 becomes 0.99; from 0.01 a further -1 stays at
        // 0.01.
        uniformScale = ClampScale(uniformScale + d * 0.01f);

        if (sliderUniformScale != null)
            sliderUniformScale.value = uniformScale;

        SetText(inputUniformScale, uniformScale, "F3");
    }

    // =========================================================
    // RESET
    // =========================================================

    public void ResetTransforms()
    {
        // Fields are set before widgets; assigning a slider may invoke its bound handler, which
        // would write the same identity value back.
        moveX = moveY = moveZ = 0f;
        rotX = rotY = rotZ = 0f;

        baseScaleX = baseScaleY = baseScaleZ = 1f;
        uniformScale = 1f;

        SetSlider(sliderX, 0f);
        SetSlider(sliderY, 0f);
        SetSlider(sliderZ, 0f);

        SetSlider(sliderRotX, 0f);
        SetSlider(sliderRotY, 0f);
        SetSlider(sliderRotZ, 0f);

        SetSlider(sliderScaleX, 1f);
        SetSlider(sliderScaleY, 1f);
        SetSlider(sliderScaleZ, 1f);
        SetSlider(sliderUniformScale, 1f);

        SetText(inputX, 0f, "F1");
        SetText(inputY, 0f, "F1");
        SetText(inputZ, 0f, "F1");

        SetText(inputRotX, 0f, "F1");
        SetText(inputRotY, 0f, "F1");
        SetText(inputRotZ, 0f, "F1");

        SetText(inputScaleX, 1f, "F3");
        SetText(inputScaleY, 1f, "F3");
        SetText(inputScaleZ, 1f, "F3");
        SetText(inputUniformScale, 1f, "F3");
    }

    // =========================================================
    // SAFE HELPERS
    // =========================================================

    void SetFromInput(string v, ref float target, Slider s)
    {
        // Move and rotation input is stored with no limit.
        if (float.TryParse(v, out float val))
        {
            target = val;
            if (s != null) s.value = val;
        }
    }

    void SetScaleFromInput(string v, ref float target, Slider s)
    {
        if (float.TryParse(v, out float val))
        {
            target = ClampScale(val);
            if (s != null) s.value = target;
        }
    }

    /// <summary>
    /// The stored value keeps the full sum, while assigning the slider clamps only the slider's own
    /// value to its min and max, so the two can differ near the ends.
    /// </summary>
    void Nudge(ref float v, float dir, Slider s, TMP_InputField t, float step, string format)
    {
        v += dir * step;
        if (s != null) s.value = v;
        SetText(t, v, format);
    }

    void NudgeScale(ref float v, float dir, Slider s, TMP_InputField t)
    {
        v = ClampScale(v + dir * 0.01f);
        if (s != null) s.value = v;
        SetText(t, v, "F3");
    }

    float ClampScale(float v)
    {
        // Sets a lower bound only; scale has no upper limit here.
        return Mathf.Max(0.01f, v);
    }

    void SetText(TMP_InputField t, float v, string f)
    {
        // Null widgets are skipped, so any input field may be left unassigned.
        if (t != null) t.text = v.ToString(f);
    }

    void SetSlider(Slider s, float v)
    {
        if (s != null) s.value = v;
    }
}
