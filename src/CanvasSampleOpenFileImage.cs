/*
 * Opens a file dialog filtered to ".png" when the button is clicked. It turns the first chosen
 * path into an absolute URI and loads it in a coroutine. Once loaded, the texture is shown on the
 * assigned RawImage.
 */
using SFB;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class CanvasSampleOpenFileImage : MonoBehaviour, IPointerDownHandler
{
    public void OnPointerDown(PointerEventData eventData) {}

    public RawImage output;

    void Start()
    {
        var button = GetComponent<Button>();
        button.onClick.AddListener(OnClick);
    }

    private void OnClick()
    {
        var paths = StandaloneFileBrowser.OpenFilePanel("Title", "", ".png", false);
        if (paths.Length > 0)
        {
            // Only the first path is used. WWW takes a URL, so the local path is converted to an
            // absolute file URI first.
            StartCoroutine(OutputRoutine(new System.Uri(paths[0]).AbsoluteUri));
        }
    }

    private IEnumerator OutputRoutine(string url)
    {
        var loader = new WWW(url);
        yield return loader;
        output.texture = loader.texture;
    }
}
