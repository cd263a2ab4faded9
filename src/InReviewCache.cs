/// <summary>
/// 審査中かどうか(Login.IsReview の応答)
/// </summary>
public static class InReviewCache
{
	public static bool InReview = false;
}
