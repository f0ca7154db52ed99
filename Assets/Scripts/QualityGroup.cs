// Variants of one object, one per graphics quality from Potato up: only the variant of the current
// quality (or the best one below it) is shown.
using System.Collections.Generic;
using UnityEngine;

public class QualityGroup : MonoBehaviour
{
    public List<GameObject> Variants = new List<GameObject>();

    private void Start()
    {
        CheckFilter();
    }

    public void CheckFilter()
    {
        int shown = Mathf.Min(QualityDetection.GetLevel(), Variants.Count - 1);
        for (int i = 0; i < Variants.Count; i++)
        {
            if (Variants[i] != null)
            {
                Variants[i].SetActive(i == shown);
            }
        }
    }
}
