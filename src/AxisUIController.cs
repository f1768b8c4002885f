/*
 * Drives three axis sliders and four toggle buttons as a small mode machine with three kinds of
 * state: idle, a single axis, or all axes. Each public button handler returns to the locked idle
 * state when its mode is already current. Otherwise it presets the slider values and enables only
 * the sliders that mode allows. Locked sliders are dimmed through a CanvasGroup on each slider,
 * and the chosen button is tinted through its normal color. Awake must run before any handler,
 * because it creates the CanvasGroups the handlers use.
 */
using UnityEngine;
using UnityEngine.UI;

public class AxisUIController : MonoBehaviour
{
    [Header("Sliders")]
    public Slider sliderX;
    public Slider sliderY;
    public Slider sliderZ;

    [Header("Buttons")]
    public Button buttonX;
    public Button buttonY;
    public Button buttonZ;
    public Button buttonAllAxis;

    [Header("Slider Visuals")]
    [Range(0.1f, 1f)]
    public float lockedAlpha = 0.4f;

    [Header("Button Colors")]
    public Color buttonNormal = Color.white;
    public Color buttonActive = new Color(0.6f, 0.85f, 1f);

    private CanvasGroup cgX;
    private CanvasGroup cgY;
    private CanvasGroup cgZ;

    /// <summary>
    /// Each button handler compares against this, so pressing the same button a second time drops
    /// back to idle.
    /// </summary>
    private AxisMode currentMode = AxisMode.LockedIdle;

    void Awake()
    {
        // All three slider fields must be assigned, since GetOrAddCanvasGroup dereferences them
        // without a check.
        cgX = GetOrAddCanvasGroup(sliderX);
        cgY = GetOrAddCanvasGroup(sliderY);
        cgZ = GetOrAddCanvasGroup(sliderZ);

        SetLockedIdle();
    }

    CanvasGroup GetOrAddCanvasGroup(Slider s)
    {
        CanvasGroup cg = s.GetComponent<CanvasGroup>();
        if (cg == null)
            cg = s.gameObject.AddComponent<CanvasGroup>();
        return cg;
    }

    void SetLockedIdle()
    {
        // Idle zeroes every slider before locking them, so leaving any mode discards its values.
        sliderX.value = 0f;
        sliderY.value = 0f;
        sliderZ.value = 0f;

        sliderX.interactable = false;
        sliderY.interactable = false;
        sliderZ.interactable = false;

        cgX.alpha = lockedAlpha;
        cgY.alpha = lockedAlpha;
        cgZ.alpha = lockedAlpha;

        UpdateButtonVisuals(AxisMode.LockedIdle);
        currentMode = AxisMode.LockedIdle;
    }

    void LockToAxis(Slider activeSlider, AxisMode mode)
    {
        sliderX.interactable = false;
        sliderY.interactable = false;
        sliderZ.interactable = false;

        cgX.alpha = lockedAlpha;
        cgY.alpha = lockedAlpha;
        cgZ.alpha = lockedAlpha;

        activeSlider.interactable = true;
        // Looks the group up again instead of using cgX, cgY or cgZ; this works because Awake put
        // a CanvasGroup on every slider.
        activeSlider.GetComponent<CanvasGroup>().alpha = 1f;

        UpdateButtonVisuals(mode);
        currentMode = mode;
    }

    void UnlockAll()
    {
        sliderX.value = 0.5f;
        sliderY.value = 0f;
        sliderZ.value = 0f;

        sliderX.interactable = true;
        sliderY.interactable = true;
        sliderZ.interactable = true;

        cgX.alpha = 1f;
        cgY.alpha = 1f;
        cgZ.alpha = 1f;

        UpdateButtonVisuals(AxisMode.All);
        currentMode = AxisMode.All;
    }

    void UpdateButtonVisuals(AxisMode activeMode)
    {
        // At most one button is tinted; in LockedIdle no comparison is true, so all four revert to
        // buttonNormal.
        SetButtonState(buttonX, activeMode == AxisMode.X);
        SetButtonState(buttonY, activeMode == AxisMode.Y);
        SetButtonState(buttonZ, activeMode == AxisMode.Z);
        SetButtonState(buttonAllAxis, activeMode == AxisMode.All);
    }

    void SetButtonState(Button button, bool active)
    {
        // Unassigned buttons are skipped, so any of the four may be left empty in the inspector.
        if (button == null) return;

        ColorBlock cb = button.colors;
        cb.normalColor = active ? buttonActive : buttonNormal;
        button.colors = cb;
    }

    public void ButtonX()
    {
        if (currentMode == AxisMode.X)
        {
            SetLockedIdle();
            return;
        }

        sliderX.value = 0.5f;
        sliderY.value = 0f;
        sliderZ.value = 0f;

        LockToAxis(sliderX, AxisMode.X);
    }

    public void ButtonY()
    {
        if (currentMode == AxisMode.Y)
        {
            SetLockedIdle();
            return;
        }

        // Y mode sets X to 1 and Y to 0.5; LockToAxis then leaves only Y editable, so X stays at 1
        // while dimmed.
        sliderX.value = 1f;
        sliderY.value = 0.5f;
        sliderZ.value = 0f;

        LockToAxis(sliderY, AxisMode.Y);
    }

    public void ButtonZ()
    {
        if (currentMode == AxisMode.Z)
        {
            SetLockedIdle();
            return;
        }

        sliderX.value = 1f;
        sliderY.value = 0f;
        sliderZ.value = 0.5f;

        LockToAxis(sliderZ, AxisMode.Z);
    }

    public void ButtonAllAxis()
    {
        if (currentMode == AxisMode.All)
        {
            SetLockedIdle();
            return;
        }

        UnlockAll();
    }

    /// <summary>
    /// LockedIdle comes first, so it is also the enum's default value.
    /// </summary>
    enum AxisMode
    {
        LockedIdle, // Default state
        All,
        X,
        Y,
        Z
    }
}
