/*
 * Every frame, copies the three cut offsets and the active axis index (X 0, Y 1, Z 2) into every
 * material of each target renderer, skipping null entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class SectionPlaneController : MonoBehaviour
{
    public enum CutAxis { X, Y, Z }

    public List<Renderer> targets = new List<Renderer>();
    public Material material;

    [Range(-500, 500)]
    public float cutX = 0f;

    [Range(-500, 500)]
    public float cutY = 0f;

    [Range(-500, 500)]
    public float cutZ = 0f;

    public CutAxis activeAxis = CutAxis.X;

    void Update()
    {
        foreach (var r in targets)
        {
            if (r == null) continue;

            // Renderer.materials returns material instances for this renderer, so other renderers
            // using the same asset are not changed.
            foreach (var m in r.materials)
            {
                m.SetFloat("_CutX", cutX);
                m.SetFloat("_CutY", cutY);
                m.SetFloat("_CutZ", cutZ);
                m.SetInt("_ActiveAxis", (int)activeAxis);
            }
        }
    }
}
