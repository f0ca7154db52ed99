// An object only worth having at or above a graphics quality: below it, it is removed for good.
using UnityEngine;

public class QualityFilter : MonoBehaviour
{
    public Quality MinQuality = Quality.Medium;

    private void Start()
    {
        CheckFilter();
    }

    public void CheckFilter()
    {
        if (!QualityDetection.IsAtleast(MinQuality))
        {
            Destroy(gameObject);
        }
    }
}
