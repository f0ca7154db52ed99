// Adds a scene's objects to the current scene (the main menu's decoration).
using UnityEngine;

public class AdditiveLoader : MonoBehaviour
{
    public void LoadScene(string scene)
    {
        if (Application.CanStreamedLevelBeLoaded(scene))
        {
            Application.LoadLevelAdditiveAsync(scene);
        }
        else
        {
            Debug.LogWarning("No scene " + scene);
        }
    }
}
