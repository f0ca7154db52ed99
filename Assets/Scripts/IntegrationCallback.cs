// What the integration service reports to the scene that started it (the platform loader, the
// main menu).
public interface IntegrationCallback
{
    void OnLoginFailed(string message);
    void OnConnectionFailed(string errorMessage);
    void OnAuthorizationSuccessSaveReady();
    void OnRubiesChanged();
    void OnLoadFromBackup();
    void OnFriendsReceived();
    void OnPaymentSystemInit();
}
