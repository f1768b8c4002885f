/*
 * Saves, lists, loads and deletes named presets as JSON files in a presets folder under the
 * persistent data path. A preset holds which body model is active and three values read from the
 * scaler's text fields. Loading switches the model, writes the values back to the fields, sets
 * each slider to the value minus the scaler's default, and then asks the scaler to update. The
 * dropdown's first entry is a placeholder, so selectedPreset is empty whenever index 0 is chosen,
 * and load and delete then do nothing.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class PresetManager : MonoBehaviour
{
    public Slideri scaler;
    public modelswitchers modelSwitcher;

    public TMP_Dropdown presetDropdown;
    public TMP_InputField presetNameInput;

    public GameObject deleteConfirmPanel;

    /// <summary>
    /// Holds the text of the chosen dropdown entry, which is also the file name without .json.
    /// </summary>
    private string selectedPreset = "";
    /// <summary>
    /// Remembered after a load, so pressing load again on the same unchanged preset can be skipped.
    /// </summary>
    private string lastLoadedPreset = "";

    string PresetDirectory =>
        Application.persistentDataPath + "/presets/";

    void Start()
    {
        if (!Directory.Exists(PresetDirectory))
            Directory.CreateDirectory(PresetDirectory);

        // The listener is added here and removed in OnDestroy, so it lasts only as long as this
        // component.
        presetDropdown.onValueChanged.AddListener(OnPresetSelected);

        RefreshDropdown();
    }

    void OnDestroy()
    {
        if (presetDropdown != null)
            presetDropdown.onValueChanged.RemoveListener(OnPresetSelected);
    }

    public void RefreshDropdown()
    {
        presetDropdown.ClearOptions();

        List<string> names = new List<string>();
        // Names follow the order Directory.GetFiles returns, and that order is not guaranteed to
        // be sorted.
        foreach (string file in Directory.GetFiles(PresetDirectory, "*.json"))
        {
            string name = Path.GetFileNameWithoutExtension(file);
            names.Add(name);
        }

        List<TMP_Dropdown.OptionData> options = new List<TMP_Dropdown.OptionData>();
        options.Add(new TMP_Dropdown.OptionData("Select Preset"));
        foreach (string n in names)
            options.Add(new TMP_Dropdown.OptionData(n));

        presetDropdown.AddOptions(options);

        // Setting the dropdown value fires onValueChanged only when the value changes, so
        // OnPresetSelected is called directly to clear the selection in every case.
        presetDropdown.value = 0;
        presetDropdown.RefreshShownValue();
        OnPresetSelected(0);
    }

    public void OnPresetSelected(int index)
    {
        if (index == 0)
        {
            selectedPreset = "";
            return;
        }

        if (index < 0 || index >= presetDropdown.options.Count)
        {
            selectedPreset = "";
            return;
        }

        // Index 1 maps to the first file name, because the placeholder occupies index 0.
        selectedPreset = presetDropdown.options[index].text;
    }

    public void SavePreset()
    {
        string presetName = presetNameInput.text.Trim();

        if (string.IsNullOrEmpty(presetName))
        {
            Debug.LogWarning("Preset name empty.");
            return;
        }

        PresetData data = new PresetData();
        // Any state other than the male model being active, including a scan, is stored as Female.
        data.activeModel =
            modelSwitcher.IsMaleActive() ? "Male" : "Female";

        // float.Parse throws on text that is not a number in the current culture, which ends the
        // save before anything is written.
        data.x = float.Parse(scaler.inputX.text);
        data.y = float.Parse(scaler.inputY.text);
        data.z = float.Parse(scaler.inputZ.text);

        string json = JsonUtility.ToJson(data, true);
        // A name that matches an existing preset replaces that file, because WriteAllText
        // overwrites.
        string path = PresetDirectory + presetName + ".json";

        File.WriteAllText(path, json);

        RefreshDropdown();
        presetNameInput.text = "";
        presetNameInput.DeactivateInputField(false);
    }

    bool CurrentValuesMatchPreset(PresetData data)
    {
        float currentX = float.Parse(scaler.inputX.text);
        float currentY = float.Parse(scaler.inputY.text);
        float currentZ = float.Parse(scaler.inputZ.text);

        // Mathf.Approximately only absorbs float rounding, so values that differ visibly count as
        // changed.
        return
            Mathf.Approximately(currentX, data.x) &&
            Mathf.Approximately(currentY, data.y) &&
            Mathf.Approximately(currentZ, data.z);
    }

    public void LoadPreset()
    {
        if (string.IsNullOrEmpty(selectedPreset)) return;

        scaler.ResetScale();

        string path = PresetDirectory + selectedPreset + ".json";
        if (!File.Exists(path)) return;

        string json = File.ReadAllText(path);

        PresetData data =
            JsonUtility.FromJson<PresetData>(json);

        bool loadingSamePreset = selectedPreset == lastLoadedPreset;

        // EXIT HERE ONLY if same preset AND same values
        if (loadingSamePreset && CurrentValuesMatchPreset(data))
            return;

        // Any other value, including a field missing from the JSON, shows the female model.
        if (data.activeModel == "Male")
            modelSwitcher.ShowMale();
        else
            modelSwitcher.ShowFemale();

        // ToString uses the current culture, the same culture float.Parse reads the text back
        // with.
        scaler.inputX.text = data.x.ToString();
        scaler.inputY.text = data.y.ToString();
        scaler.inputZ.text = data.z.ToString();

        float defX = scaler.GetDefaultX();
        float defY = scaler.GetDefaultY();
        float defZ = scaler.GetDefaultZ();

        // The sliders hold offsets from the scaler's defaults; example: a stored 175 with a
        // default of 170 sets the slider to 5.
        scaler.sliderX.value = data.x - defX;
        scaler.sliderY.value = data.y - defY;
        scaler.sliderZ.value = data.z - defZ;

        scaler.UpdateScale();

        // Recorded only after a load has run to completion.
        lastLoadedPreset = selectedPreset;
    }

    public void OpenDeleteConfirmation()
    {
        if (string.IsNullOrEmpty(selectedPreset)) return;
        deleteConfirmPanel.SetActive(true);
    }

    public void ConfirmDelete()
    {
        string path = PresetDirectory + selectedPreset + ".json";

        if (File.Exists(path))
            File.Delete(path);

        deleteConfirmPanel.SetActive(false);
        // Both names are cleared, so a later preset saved under the same name is not treated as
        // already loaded.
        lastLoadedPreset = "";
        selectedPreset = "";
        RefreshDropdown();
    }

    public void CancelDelete()
    {
        deleteConfirmPanel.SetActive(false);
    }

    public void ResetToDefaultValues()
    {
        scaler.ResetScale();
        
        // Setting the dropdown to 0 fires OnPresetSelected only if the value changes;
        // selectedPreset is cleared directly below either way.
        presetDropdown.value = 0;
        presetDropdown.RefreshShownValue();

        selectedPreset = "";
        lastLoadedPreset = "";
        presetNameInput.text = "";
        presetNameInput.DeactivateInputField(false);
    }

    /// <summary>
    /// Serializable, so JsonUtility writes and reads its public fields by name.
    /// </summary>
    [System.Serializable]
    public class PresetData
    {
        public string activeModel;
        public float x;
        public float y;
        public float z;
    }
}
