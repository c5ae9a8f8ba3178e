using GooglePlayGames.BasicApi.Multiplayer;

namespace GooglePlayGames.BasicApi
{
    // Call back when invitation received and shouldAutoAccept calculated.
    public delegate void InvitationReceivedDelegate(Invitation invitation,
                                                  bool shouldAutoAccept);

}
