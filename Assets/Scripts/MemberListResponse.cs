using System.Collections.Generic;

// The players of a league division, best first.
public class MemberListResponse
{
    public List<OpponentInfoResponse> players = new List<OpponentInfoResponse>();
}
