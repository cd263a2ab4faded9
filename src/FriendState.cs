/// <summary>
/// Friend state of a helper as EventCharaHelper compares it with HelperClass.FriendStatus (an int
/// from the server); same numbers as FRIEND_STATUS.
/// </summary>
public class FriendState
{
	public const int NONE					= FRIEND_STATUS.NONE;				// 無関係
	public const int REQUESRT_APRROVED_TO	= FRIEND_STATUS.FRIEND;				// 申請が承認された(フレンド)
	public const int REQUESRT_FROM			= FRIEND_STATUS.APPROVALPENDING;	// 相手から申請を受けている
	public const int REQUESRT_TO			= FRIEND_STATUS.CLAIMED;			// 自分から申請している
}
