using System;
using System.Collections;
using UnityEngine;

namespace AssemblyCSharp
{
}

// A friend (or the player, or an opponent): partner id, names, photo address, online state and
// what the lobby knows of them (friendInfoResponse, fetched on demand by GetAdditionalData).
public class FriendInfo
{
    public string uid;
    public string name;
    public string lastName;
    public string photo;
    public bool online;
    public FriendInfoResponse friendInfoResponse;

    public FriendInfo()
    {
    }

    public FriendInfo(OpponentInfoResponse opponent)
    {
        name = opponent.name;
        photo = opponent.photo;
        friendInfoResponse = new FriendInfoResponse { name = opponent.name, rating = opponent.rating };
    }

    public string GetFullName()
    {
        return (name + " " + lastName).Trim();
    }

    public int GetRank()
    {
        return friendInfoResponse != null ? friendInfoResponse.rating : 0;
    }

    // The lobby's data once fetched is kept; force fetches it again.
    public void GetAdditionalData(Action<FriendInfoResponse, FriendInfo> callback, bool force = false)
    {
        if (friendInfoResponse != null && !force)
        {
            callback(friendInfoResponse, this);
            return;
        }
        if (!Session.IntegrationServiceExists() || string.IsNullOrEmpty(uid))
        {
            return;
        }
        Session.IntegrationService.GetFriendInfo(this, response =>
        {
            friendInfoResponse = response;
            callback(response, this);
        });
    }

    // Shows the photo on texture, the loading sprite meanwhile; without a photo (or when it cannot
    // be fetched) the face of fallbackFace.
    public void GetPhoto(GameObject loading, UITexture texture, MonsterKind fallbackFace = MonsterKind.None, int width = 100, int height = 100)
    {
        texture.width = width;
        texture.height = height;
        if (string.IsNullOrEmpty(photo))
        {
            ShowFace(loading, texture, fallbackFace);
            return;
        }
        NGUITools.SetActive(loading, true);
        texture.StartCoroutine(LoadPhoto(loading, texture, fallbackFace));
    }

    private IEnumerator LoadPhoto(GameObject loading, UITexture texture, MonsterKind fallbackFace)
    {
        WWW www = new WWW(photo);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            texture.mainTexture = www.texture;
            NGUITools.SetActive(loading, false);
        }
        else
        {
            ShowFace(loading, texture, fallbackFace);
        }
    }

    private static void ShowFace(GameObject loading, UITexture texture, MonsterKind face)
    {
        texture.mainTexture = PrefabLibrary.GetFace(face.ToString());
        NGUITools.SetActive(loading, false);
    }

    public PlayerLeagueData GetPlayerLeagueData(int place)
    {
        PlayerLeagueData data = new PlayerLeagueData();
        data.playerUid = uid;
        data.placeInDivision = place;
        data.playerRating = GetRank();
        data.playerFullName = GetFullName();
        data.playerBestHeroRace = Race.Human;
        return data;
    }

    public override string ToString()
    {
        return string.Format("{0} ({1})", GetFullName(), uid);
    }
}
