// Stand-ins for low graphics qualities: its children are shown only at or below MaxQuality.
using UnityEngine;

public class InversedQualityGroup : MonoBehaviour
{
    public Quality MaxQuality = Quality.Low;

    private void Start()
    {
        CheckFilter();
    }

    public void CheckFilter()
    {
        bool show = QualityDetection.IsAtmost(MaxQuality);
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(show);
        }
    }
}
