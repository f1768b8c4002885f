/*
 * Each frame, copies the slider's value into the cut cube's world X position and leaves Y and Z
 * unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class CutCubeSlider : MonoBehaviour
{
    public Transform cutCube;
    public Slider sliderX;

    void Update()
    {
        Vector3 pos = cutCube.position;
        pos.x = sliderX.value;
        cutCube.position = pos;
    }
}
