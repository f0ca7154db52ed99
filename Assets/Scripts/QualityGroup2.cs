// Two variants of one object: High at or above a graphics quality, Low below it.
using UnityEngine;

public class QualityGroup2 : MonoBehaviour
{
    public Quality MinQuality = Quality.Medium;
    public GameObject High;
    public GameObject Low;

    private void Start()
    {
        CheckFilter();
    }

    public void CheckFilter()
    {
        bool high = QualityDetection.IsAtleast(MinQuality);
        if (High != null)
        {
            High.SetActive(high);
        }
        if (Low != null)
        {
            Low.SetActive(!high);
        }
    }
}
