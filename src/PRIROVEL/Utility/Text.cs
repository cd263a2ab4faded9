/*
 * String helpers for name conversion, number formatting and display text. ConvertPascalCase builds
 * on ConvertCamelCase, the string CommaText on the long one, and GetTimeText measures from
 * ServerTime.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace PRIROVEL.Utility
{
	/// <summary>
	/// 文字列ユーティリティ。
	/// </summary>
	public static class Text
	{
		/// <summary>
		/// 区切り文字で区切られた名前を、各語の先頭を大文字にしてつなげる。
		/// 例："card_growth" → "CardGrowth"（エンティティ／詳細クラス名）。
		/// </summary>
		public static string ConvertCamelCase( char _separator, string _text )
		{
			StringBuilder builder = new StringBuilder();
			// Empty pieces from doubled or edge separators are skipped: "_card__growth_" gives
			// "CardGrowth"; letters after the first keep their case.
			foreach( string word in _text.Split( _separator ) )
			{
				if( word.Length <= 0 )
				{
					continue;
				}
				builder.Append( char.ToUpper( word[0] ) );
				builder.Append( word.Substring( 1 ) );
			}
			return builder.ToString();
		}

		/// <summary>
		/// 区切り文字で区切られた名前を、先頭の語は小文字始まりのまま、2語目から先頭を大文字にしてつなげる。
		/// 例："rare_no" → "rareNo"（詳細クラスのメンバ名）。
		/// </summary>
		public static string ConvertPascalCase( char _separator, string _text )
		{
			string camel = ConvertCamelCase( _separator, _text );
			// An empty result, as from "" or "___", is returned as is, before indexing its first
			// character.
			if( camel.Length <= 0 )
			{
				return camel;
			}
			return char.ToLower( camel[0] ) + camel.Substring( 1 );
		}

		/// <summary>
		/// 3桁区切りのカンマを入れる。
		/// </summary>
		public static string CommaText( long _value )
		{
			// "#,0" prints 0 for zero and keeps the sign, with the current culture's group
			// separator: -1234567 gives "-1,234,567".
			return _value.ToString( "#,0" );
		}

		/// <summary>
		/// 3桁区切りのカンマを入れる。数値でなければそのまま返す。
		/// </summary>
		public static string CommaText( string _value )
		{
			long value = 0;
			// Text that long.TryParse rejects, such as null, "1.5" or a number beyond long, comes
			// back unchanged.
			if( long.TryParse( _value, out value ) == false )
			{
				return _value;
			}
			return CommaText( value );
		}

		/// <summary>
		/// 期限までの残り時間の文字列。期限を過ぎていれば空文字。
		/// </summary>
		public static string GetTimeText( DateTime _limit )
		{
			TimeSpan span = _limit - ServerTime.GetDateTime;
			// Only the largest whole unit is shown: 1 day 5 hours gives "残り1日", and 30 seconds
			// left gives "残り1分" through the Math.Max below.
			if( span.TotalSeconds <= 0 )
			{
				return string.Empty;
			}

			if( span.Days > 0 )
			{
				return "残り" + span.Days + "日";
			}
			if( span.Hours > 0 )
			{
				return "残り" + span.Hours + "時間";
			}
			return "残り" + Math.Max( span.Minutes, 1 ) + "分";
		}

		/// <summary>
		/// 数値の桁数。
		/// </summary>
		public static int Length( int _value )
		{
			// Widened to long before Math.Abs, so int.MinValue does not overflow; -123 gives 3.
			return Math.Abs( (long)_value ).ToString().Length;
		}

		/// <summary>
		/// リッチテキストのタグを取り除く。
		/// </summary>
		public static string RemoveRichTextTags( string _text )
		{
			if( _text == null )
			{
				return _text;
			}
			// Matches a tag starting with one of the six names, in any case, up to the next '>':
			// "<color=red>Hi</color>" gives "Hi".
			return Regex.Replace( _text, @"</?(b|i|color|size|material|quad)(=[^>]*)?[^>]*>", string.Empty, RegexOptions.IgnoreCase );
		}

		/// <summary>
		/// 文字列中の "\n"（バックスラッシュとn）を改行にする。
		/// </summary>
		public static string ReplaceBreak( string _text )
		{
			if( _text == null )
			{
				return string.Empty;
			}
			return _text.Replace( "\\n", "\n" );
		}

		/// <summary>
		/// バフ説明文中の {0} を、バフの効果量（百分率）にする。
		/// </summary>
		public static string ReplaceBuffMyParam( BuffDebuff.BuffId _buffId, string _info, float _power )
		{
			if( _info == null )
			{
				return string.Empty;
			}
			// Math.Round rounds exact halves to even: power 0.125 gives 12.5, shown as "12"; 0.25
			// gives "25".
			return _info.Replace( "{0}", ( (int)Math.Round( _power * 100f ) ).ToString() );
		}
	}
}
