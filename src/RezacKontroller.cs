/*
 * Drives a cutter object from the UI. Axis buttons show the cutter at a fixed start pose; sliders
 * move it along that axis, twist it and set its thickness; the cancel button hides it after two
 * clicks. aktivnaOs holds the chosen axis, and each movement listener acts only while the cutter
 * is shown and its axis matches. PostaviInterakciju enables or greys out all the controls
 * together.
 */
using UnityEngine;
using UnityEngine.UI;

public class RezacKontroller : MonoBehaviour
{
    [Header("Reference")]
    public GameObject rezacObject; // Objekt rezača na sceni
    public BoxCollider rezacCollider; // Kutija rezanja, i debljina pod "size"

    [Header("Gumbi za Gray-out")]
    public Button previewButton; // Gumb za preview rezanja
    public Button exportButton; // Gumb za primijeniti rezanje i lokalno pohrani .stl
    public Button cancelButton; // Gumb za pokrenut poništavanje rezanja i restaurirati prvotni .stl 2x

    [Header("Slideri")]
    public Slider debljinaSlider, xOsSlider, yOsSlider, zOsSlider, rotacijaSlider;

    [Header("Postavke Osi")]
    private Vector3 xOsPocetna = new Vector3(-155f, -187f, -378f);
    private Vector3 xRotacijaBase = new Vector3(0f, 0f, -90f); 

    private Vector3 yOsPocetna = new Vector3(-148f, -210f, -378f);
    private Vector3 yRotacijaBase = new Vector3(0f, 0f, 0f);

    private Vector3 zOsPocetna = new Vector3(-148f, -187f, -382f); 
    private Vector3 zRotacijaBase = new Vector3(90f, 0f, 0f);

    /// <summary>
    /// An empty string means no axis is active.
    /// </summary>
    private string aktivnaOs = "";
    /// <summary>
    /// Counts cancel clicks since the cutter was last shown.
    /// </summary>
    private int cancelClickCount = 0;

    /// <summary>
    /// Ranges and values are set before the listeners are added, so these writes do not move the
    /// cutter; the thickness handler is then called directly, so the box starts at 5 even if the
    /// slider already held 5.
    /// </summary>
    void Start()
    {
        // --- Postavke slidera
        if (xOsSlider != null) { xOsSlider.minValue = -299f; xOsSlider.maxValue = -11f; xOsSlider.value = xOsPocetna.x; xOsSlider.onValueChanged.AddListener(PomakniPoX); }
        if (yOsSlider != null) { yOsSlider.minValue = -400f; yOsSlider.maxValue = -20f; yOsSlider.value = yOsPocetna.y; yOsSlider.onValueChanged.AddListener(PomakniPoY); }
        if (zOsSlider != null) { zOsSlider.minValue = -550f; zOsSlider.maxValue = -220f; zOsSlider.value = zOsPocetna.z; zOsSlider.onValueChanged.AddListener(PomakniPoZ); }
        if (rotacijaSlider != null) { 
            rotacijaSlider.minValue = -180f; 
            rotacijaSlider.maxValue = 180f; 
            rotacijaSlider.value = 0f; 
            rotacijaSlider.onValueChanged.AddListener(RotirajRezac); 
        }
        if (debljinaSlider != null) { debljinaSlider.minValue = 1f; debljinaSlider.maxValue = 10f; debljinaSlider.value = 5f; debljinaSlider.onValueChanged.AddListener(PromijeniDebljinu); PromijeniDebljinu(debljinaSlider.value); }

        if (cancelButton != null) cancelButton.onClick.AddListener(HandleCancelClick);

        // The cutter starts hidden, with every control greyed out until an axis is chosen.
        if (rezacObject != null) rezacObject.SetActive(false);
        PostaviInterakciju(false);
    }

    public void AktivirajXOs() { ToggleOsi("X"); }
    public void AktivirajYOs() { ToggleOsi("Y"); }
    public void AktivirajZOs() { ToggleOsi("Z"); }

    /// <summary>
    /// Choosing the active axis again hides the cutter; any other choice shows it at that axis's
    /// start pose.
    /// </summary>
    private void ToggleOsi(string novaOs)
    {
        if (rezacObject == null) return;

        if (rezacObject.activeSelf && aktivnaOs == novaOs)
        {
            rezacObject.SetActive(false);
            aktivnaOs = "";
            PostaviInterakciju(false);
            return;
        }

        rezacObject.SetActive(true);
        // The axis is set before the sliders are written, so listeners fired by those writes act
        // on the new axis.
        aktivnaOs = novaOs;
        cancelClickCount = 0;
        
        // Reset twistera (rotacijeSlider) na nulu
        if (rotacijaSlider != null) rotacijaSlider.value = 0f;

        // The pose is set after the rotation reset, so the base angles overwrite what the rotation
        // listener set. Writing the axis slider then reapplies the same coordinate: an X slider
        // value of -155 gives x = -310 - (-155) = -155.
        if (novaOs == "X")
        {
            rezacObject.transform.localPosition = xOsPocetna;
            rezacObject.transform.localEulerAngles = xRotacijaBase; 
            if (xOsSlider != null) xOsSlider.value = xOsPocetna.x;
        }
        else if (novaOs == "Y") 
        { 
            rezacObject.transform.localPosition = yOsPocetna; 
            rezacObject.transform.localEulerAngles = yRotacijaBase; 
            if (yOsSlider != null) yOsSlider.value = yOsPocetna.y; 
        }
        else if (novaOs == "Z") 
        { 
            rezacObject.transform.localPosition = zOsPocetna; 
            rezacObject.transform.localEulerAngles = zRotacijaBase; 
            if (zOsSlider != null) zOsSlider.value = zOsPocetna.z; 
        }

        PostaviInterakciju(true);
    }

    public void HandleCancelClick()
    {
        cancelClickCount++;
        // The first click only arms the cancel; the second hides the cutter and resets the count.
        if (cancelClickCount >= 2) 
        {
            rezacObject.SetActive(false);
            aktivnaOs = "";
            PostaviInterakciju(false);
            cancelClickCount = 0;
        }
    }

    // --- Pozicioniranje rezača ---
    private void PomakniPoX(float val) 
    { 
        if (rezacObject.activeSelf && aktivnaOs == "X") 
        { 
            Vector3 pos = rezacObject.transform.localPosition; 
            // The X slider is inverted: a slider value of -299 puts x at -11, and -11 puts x at
            // -299.
            pos.x = -310f - val;
            rezacObject.transform.localPosition = pos; 
        } 
    }
    
    private void PomakniPoY(float val) 
    { 
        if (rezacObject.activeSelf && aktivnaOs == "Y") 
        { 
            Vector3 pos = rezacObject.transform.localPosition; 
            pos.y = val; 
            rezacObject.transform.localPosition = pos; 
        } 
    }
    
    private void PomakniPoZ(float val) 
    { 
        if (rezacObject.activeSelf && aktivnaOs == "Z") 
        { 
            Vector3 pos = rezacObject.transform.localPosition; 
            pos.z = val; 
            rezacObject.transform.localPosition = pos; 
        } 
    }

    /// <summary>
    /// Twists the cutter about one axis relative to that axis's base pose; with X active, a kut of
    /// 30 gives z = -90 + 30 = -60.
    /// </summary>
    private void RotirajRezac(float kut)
    {
        if (rezacObject == null || !rezacObject.activeSelf) return;

        if (aktivnaOs == "X") 
        {
            rezacObject.transform.localEulerAngles = new Vector3(0f, 0f, xRotacijaBase.z + kut);
        }
        else if (aktivnaOs == "Y") 
        {
            rezacObject.transform.localEulerAngles = new Vector3(kut, 0f, 0f);
        }
        else if (aktivnaOs == "Z") 
        {
            rezacObject.transform.localEulerAngles = new Vector3(zRotacijaBase.x, kut, 0f);
        }
    }

    /// <summary>
    /// Thickness is the collider's size along its local y axis.
    /// </summary>
    private void PromijeniDebljinu(float val) 
    { 
        if (rezacCollider != null) 
        { 
            Vector3 size = rezacCollider.size; 
            size.y = val; 
            rezacCollider.size = size; 
        } 
    }

    /// <summary>
    /// Sets the enabled state and a matching opacity, 1 or 0.3, on every assigned control.
    /// </summary>
    private void PostaviInterakciju(bool stanje)
    {
        Selectable[] ui = { xOsSlider, yOsSlider, zOsSlider, debljinaSlider, rotacijaSlider, previewButton, exportButton, cancelButton };
        foreach (var s in ui)
        {
            if (s != null) { 
                s.interactable = stanje; 
                PostaviAlpha(s, stanje ? 1f : 0.3f); 
            }
        }
    }

    private void PostaviAlpha(Selectable s, float alpha) 
    { 
        // GetComponentsInChildren also returns the control's own Graphic, so the control and all
        // its child graphics fade together.
        Graphic[] arr = s.GetComponentsInChildren<Graphic>(); 
        foreach (Graphic g in arr) { 
            Color c = g.color; 
            c.a = alpha; 
            g.color = c; 
        } 
    }
}
