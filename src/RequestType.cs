/// <summary>
/// リクエストの種類。NORMAL はAPI(応答を判定し認証クッキーを更新する)、Other はファイル取得など。
/// </summary>
public enum RequestType
{
	NORMAL,
	Other,
}
