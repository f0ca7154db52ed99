using UnityEngine;

/// <summary>
/// Platform loader with no store sign-in. All callbacks are left empty and the next scene loads
/// straight away.
/// </summary>
public class DefaultPlatformLoader : MonoBehaviour, IntegrationCallback {
    public ProjectConfig ProjectConfig;

    private void Start()
    {
        GlobalSetup.SetProjectConfig(ProjectConfig);
        // The project config must be set before the integration service starts.
        Session.IntegrationService.StartSystem(this);
        Session.LoadNextSceneAfterPlatformLoader();
    }

    public void OnLoginFailed(string message)
    {
    }

    public void OnConnectionFailed(string errorMessage)
    {
    }

    public void OnAuthorizationSuccessSaveReady()
    {
    }

    public void OnRubiesChanged()
    {
    }

    public void OnLoadFromBackup()
    {
    }

    public void OnFriendsReceived()
    {
    }

    public void OnPaymentSystemInit()
    {
    }
}
