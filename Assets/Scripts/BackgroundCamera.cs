// The match's camera for speech clouds: keeps each open cloud over its speaker every frame.
using System.Collections.Generic;
using UnityEngine;

public class BackgroundCamera : MonoBehaviour
{
    internal readonly List<DialogCloud> dialogs = new List<DialogCloud>();

    private void LateUpdate()
    {
        dialogs.RemoveAll(d => d == null);
        foreach (DialogCloud d in dialogs.ToArray())
            d.ManualUpdate();
    }
}
