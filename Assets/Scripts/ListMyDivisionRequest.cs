// Asks the lobby for the players of the player's league division (MemberListResponse).
public class ListMyDivisionRequest : Request
{
}
