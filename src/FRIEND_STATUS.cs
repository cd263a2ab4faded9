/// <summary>
/// Friend status of a helper (HelperClass.FriendStatus, an int from the server), so the values are
/// plain int constants.
/// </summary>
public class FRIEND_STATUS
{
	public const int NONE				= 0;	// 無関係
	public const int FRIEND				= 3;	// フレンド
	public const int APPROVALPENDING	= 2;	// 承認待ち(申請を受けた)
	public const int CLAIMED			= 1;	// 申請中(申請した)
}
