// Stand-in for TextMesh Pro (TMPro): the text, input field and dropdown controls.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class TMP_InputField : Selectable
    {
        public string text { get; set; } = "";
        public SubmitEvent onEndEdit { get; } = new SubmitEvent();

        // The player's typing ends its edit at once, so no field is ever left in edit mode.
        public void DeactivateInputField(bool clearSelection) { }

        public class SubmitEvent : UnityEvent<string> { }
    }

    // Holds its value within the options, and tells its listeners only of a change.
    public class TMP_Dropdown : Selectable
    {
        int current;

        public List<OptionData> options { get; } = new List<OptionData>();
        public DropdownEvent onValueChanged { get; } = new DropdownEvent();

        public int value
        {
            get => current;
            set
            {
                if (options.Count == 0) return;
                int v = Math.Clamp(value, 0, options.Count - 1);
                if (v == current) return;
                current = v;
                onValueChanged.Invoke(current);
            }
        }

        public void ClearOptions()
        {
            options.Clear();
            current = 0;
        }

        public void AddOptions(List<OptionData> newOptions) => options.AddRange(newOptions);

        // The caption shows options[value], which is read from them whenever it is shown.
        public void RefreshShownValue() { }

        public class OptionData
        {
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }

        public class DropdownEvent : UnityEvent<int> { }
    }
}
