/*
 * Each button click writes a fixed text string to the path chosen in a save dialog that suggests
 * the name "sample" with the txt extension.
 */
using SFB;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class CanvasSampleSaveFileText : MonoBehaviour, IPointerDownHandler
{
    public void OnPointerDown(PointerEventData eventData) {}

    public Text output;

    private string _data = "Example text created by StandaloneFileBrowser";

    void Start()
    {
        var button = GetComponent<Button>();
        button.onClick.AddListener(OnClick);
    }

    public void OnClick()
    {
        var path = StandaloneFileBrowser.SaveFilePanel("Title", "", "sample", "txt");
        // A null or empty path writes nothing. WriteAllText replaces the contents of an existing
        // file.
        if (!string.IsNullOrEmpty(path))
        {
            File.WriteAllText(path, _data);
        }
    }
}
