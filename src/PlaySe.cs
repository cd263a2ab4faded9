/// <summary>
/// Generic sound label numbers, compared and passed as int.
/// </summary>
public class PlaySe
{
	public const int Generic_SE_042 = 42;
	public const int Generic_SE_070 = 70;
}
