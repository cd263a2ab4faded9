/// <summary>
/// ユーザーデータを取得した時刻(サーバ時刻)
/// </summary>
public static class GetUserDataTime
{
	public static System.DateTime Time = System.DateTime.MinValue;
}
