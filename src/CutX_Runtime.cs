/*
 * Writes cutX into the target renderer's _CutX shader property every LateUpdate, using a single
 * property block created in Awake.
 */
using UnityEngine;

public class CutX_Runtime : MonoBehaviour
{

    public Renderer targetRenderer;
    public float cutX = 0f;

    private MaterialPropertyBlock mpb;

    void Awake()
    {
        mpb = new MaterialPropertyBlock();
    }

    void LateUpdate()
    {
        // Reading the block first keeps any other per-renderer properties already stored in it.
        targetRenderer.GetPropertyBlock(mpb);
        mpb.SetFloat("_CutX", cutX);
        targetRenderer.SetPropertyBlock(mpb);
    }
}
