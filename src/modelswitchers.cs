/*
 * Shows one of three models, hides the others, and passes the shown one to the scaler. Choosing
 * the male or female model first clears any runtime scan through the scene's ScanLoader; choosing
 * the scan does not.
 */
using UnityEngine;

public class modelswitchers : MonoBehaviour
{
    public Slideri scaler;

    public Transform maleModel;
    public Transform femaleModel;
    public Transform scanModel;

    void Start()
    {
        ShowMale();
    }

    public void ShowMale()
    {
        ClearRuntimeScan();
        SetActiveModel(maleModel);
    }

    public void ShowFemale()
    {
        ClearRuntimeScan();
        SetActiveModel(femaleModel);
    }

    public void ShowScan()
    {
        if (scanModel != null)
        {
            SetActiveModel(scanModel);
        }
    }

    void SetActiveModel(Transform model)
    {
        // A null target leaves the current model and the scaler untouched.
        if (model == null)
            return;

        if (maleModel != null)
            maleModel.gameObject.SetActive(false);

        if (femaleModel != null)
            femaleModel.gameObject.SetActive(false);

        if (scanModel != null)
            scanModel.gameObject.SetActive(false);

        model.gameObject.SetActive(true);

        if (scaler != null)
        {
            scaler.SetModel(model);
        }
    }

    void ClearRuntimeScan()
    {
        ScanLoader loader = FindObjectOfType<ScanLoader>();
        if (loader != null)
        {
            loader.ClearScan();
        }
    }

    public bool IsMaleActive()
    {
        // activeSelf ignores the parent's state, so this reflects only the male model's own active
        // flag.
        return maleModel != null && maleModel.gameObject.activeSelf;
    }
}
