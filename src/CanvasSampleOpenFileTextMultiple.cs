/*
 * Opens a file dialog with multiple selection on and converts every chosen path to an absolute
 * URI. A coroutine then reads the files one after another and joins their text in selection order.
 * The result is written to the Text once.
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
public class CanvasSampleOpenFileTextMultiple : MonoBehaviour, IPointerDownHandler
{
    public void OnPointerDown(PointerEventData eventData) {}

    public Text output;

    void Start()
    {
        var button = GetComponent<Button>();
        button.onClick.AddListener(OnClick);
    }

    private void OnClick()
    {
        var paths = StandaloneFileBrowser.OpenFilePanel("Open File", "", "", true);
        if (paths.Length > 0)
        {
            List<string> uriPaths = new List<string>(paths.Length);
            for (int i = 0; i < paths.Length; i++)
            {
                uriPaths.Add(new System.Uri(paths[i]).AbsoluteUri);
            }

            StartCoroutine(OutputRoutine(uriPaths.ToArray()));
        }
    }

    private IEnumerator OutputRoutine(string[] urlArr)
    {
        string outputText = "";
        int counter = 0;
        // Each load is awaited before the next one starts, so texts are appended in array order
        // with no separator. For example, files holding "ab" and "cd" give "abcd".
        while(counter < urlArr.Length)
        {
        	WWW loader = new WWW(urlArr[counter]);
        	yield return loader;
        	outputText += loader.text;
        	counter++;
        }
        // The Text is set only after every file has loaded, so it never shows a partial result.
        output.text = outputText;
    }
}
