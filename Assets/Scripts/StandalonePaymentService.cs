// A partner whose service stands alone (not wrapping another one): once signed in, the player's
// friends and wealth come from the lobby.
public abstract class StandalonePaymentService : AbstractPaymentService
{
    public override void OnAuthorized()
    {
        Session.IntegrationService.StartFriendsRequest();
        SyncWealth();
    }
}
