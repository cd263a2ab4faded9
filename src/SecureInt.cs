using System;

/// <summary>
/// バトル中の数値を保持する整数。int との間で暗黙に変換でき、セーブ用に8バイトの配列へ変換できる。
/// </summary>
[Serializable]
public struct SecureInt
{
	private int value;

	public SecureInt( int _value )
	{
		this.value = _value;
	}

	public static implicit operator int( SecureInt _secure )
	{
		return _secure.value;
	}

	public static implicit operator SecureInt( int _value )
	{
		return new SecureInt( _value );
	}

	/// <summary>
	/// 8バイトの配列にする。
	/// </summary>
	public static explicit operator byte[]( SecureInt _secure )
	{
		return BitConverter.GetBytes( (long)_secure.value );
	}

	/// <summary>
	/// 8バイトの配列から戻す。
	/// </summary>
	public static explicit operator SecureInt( byte[] _bytes )
	{
		return new SecureInt( (int)BitConverter.ToInt64( _bytes, 0 ) );
	}

	public override string ToString()
	{
		return this.value.ToString();
	}
}
