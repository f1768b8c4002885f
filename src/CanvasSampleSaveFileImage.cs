/*
 * Builds a 100 by 100 solid red PNG in memory during Awake. On each button click, those bytes are
 * written to the path picked in a save dialog that suggests the name "sample" with the png
 * extension.
 */
using SFB;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class CanvasSampleSaveFileImage : MonoBehaviour, IPointerDownHandler
{
    public void OnPointerDown(PointerEventData eventData) {}

    public Text output;

    private byte[] _textureBytes;

    void Awake()
    {
        int width = 100;
        int height = 100;

        Texture2D texture = new Texture2D(width, height, TextureFormat.RGB24, false);
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                texture.SetPixel(x, y, Color.red);
            }
        }
        texture.Apply();
        // Apply pushes the SetPixel writes before encoding. Only the encoded bytes are kept and
        // the texture is destroyed right after, so every save writes the same bytes without
        // encoding again.
        _textureBytes = texture.EncodeToPNG();
        Destroy(texture);
    }

    void Start()
    {
        var button = GetComponent<Button>();
        button.onClick.AddListener(OnClick);
    }

    public void OnClick()
    {
        var path = StandaloneFileBrowser.SaveFilePanel("Title", "", "sample", "png");
        // A null or empty path writes no file.
        if (!string.IsNullOrEmpty(path))
        {
            File.WriteAllBytes(path, _textureBytes);
        }
    }
}
