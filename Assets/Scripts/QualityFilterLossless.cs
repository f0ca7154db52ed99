// An object shown only at or above a graphics quality, hidden (not removed) below it, so it comes
// back when the quality rises; QualityDetection keeps the list of them.
using UnityEngine;

public class QualityFilterLossless : MonoBehaviour
{
    public Quality MinQuality = Quality.Medium;

    private void Awake()
    {
        QualityDetection.QualityFilterLosslessList.Add(this);
        CheckFilter();
    }

    private void OnDestroy()
    {
        QualityDetection.QualityFilterLosslessList.Remove(this);
    }

    public void CheckFilter()
    {
        gameObject.SetActive(QualityDetection.IsAtleast(MinQuality));
    }
}
