using UnityEngine;

/// <summary>
/// Platform loader with no store sign-in. The next scene loads once the payment system is in, when
/// the uid that the saves are kept under is known; the other callbacks are left empty.
/// </summary>
public class DefaultPlatformLoader : MonoBehaviour, IntegrationCallback {
    public ProjectConfig ProjectConfig;

    private void Start()
    {
        GlobalSetup.SetProjectConfig(ProjectConfig);
        // The project config must be set before the integration service starts.
        Session.IntegrationService.StartSystem(this);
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
        Session.LoadNextSceneAfterPlatformLoader();
    }
}
