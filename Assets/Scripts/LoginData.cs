using System.Collections.Generic;

// The lobby's answer to a sign-in: the token, the account's id (data), a message to show, pending
// bonuses and gifts, and how long until gifts may be sent again (giftSeconds).
public class LoginData
{
    public string loginToken;
    public string data;
    public string message;
    public List<BonusResponse> bonuses = new List<BonusResponse>();
    public List<GiftResponse> gifts = new List<GiftResponse>();
    public int giftSeconds;
    public Timer giftTimer;

    public LoginData()
    {
    }

    public LoginData(string loginToken)
    {
        this.loginToken = loginToken;
    }

    // Gifts go to friends: without any, there is no one to send them to.
    public bool CanGiftsBeSentInGeneral
    {
        get { return Session.IntegrationService.GetFriendsCount() > 0; }
    }

    public bool CanGiftsBeSentNow
    {
        get { return CanGiftsBeSentInGeneral && (giftTimer == null || giftTimer.IsEnded()); }
    }
}
