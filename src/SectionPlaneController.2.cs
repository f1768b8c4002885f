using System.Collections.Generic;
using UnityEngine;

public class SectionPlaneController : MonoBehaviour
{
    public List<Renderer> targets = new List<Renderer>();
    public Material material;

    [Range(-500, 500)]
    public float cutX = 1000;

    [Range(-500, 500)]
    public float cutY = 1000f;

    [Range(-500, 500)]
    public float cutZ = 1000;


    /// <summary>
    /// Every frame this writes the cut values to each target's own material instance, so the shader
    /// picks up slider changes immediately.
    /// </summary>
    void Update()
    {
        foreach (var r in targets)
        {
            r.material.SetFloat("_CutX", cutX);
            r.material.SetFloat("_CutY", cutY);
            r.material.SetFloat("_CutZ", cutZ);
        }
    }
}
