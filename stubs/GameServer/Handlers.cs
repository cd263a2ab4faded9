// Stand-in for the game's server (not part of the game): the dispatch table command -> handler. Each handler
// computes its answer from the request and the in-memory player, and returns the "result" payload;
// a refused request throws ApiError (an error status with its text).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public static class Handlers
	{
		private const int BAD = Server.STATUS_BAD_REQUEST;
		private const int NOT_FOUND = Server.STATUS_NOT_FOUND;
		private const int ZENI_PER_GEM = 1000;
		private static readonly Random random = new Random( 1 );

		public static readonly Dictionary< string, Handler > Table = new Dictionary< string, Handler > {
			// ログイン
			{ "start", c => new Dictionary< string, object >() },
			{ "isReview", c => new Dictionary< string, object > { { "inReview", 0 } } },
			{ "confirmName", ConfirmName },
			{ "signup", Signup },
			{ "authorize", Authorize },
			{ "inheritance", Inheritance },
			// ユーザー
			{ "getUserData", c => { if( c.Int( "deleteData" ) == 1 ) { c.Player.BattleNo = 0; } return c.Player.UserDataJson(); } },
			{ "setStep", c => { c.Player.Step = c.Int( "step" ); return new Dictionary< string, object > { { "player", c.Player.PlayerJson() } }; } },
			{ "setPlayerName", SetPlayerName },
			{ "setComment", SetComment },
			{ "setPassword", SetPassword },
			{ "setPushStatus", c => { c.Player.PushStatus = c.Int( "pushStatus" ); return new Dictionary< string, object > { { "pushStatus", c.Player.PushStatus } }; } },
			// カード
			{ "getCardList", c => new Dictionary< string, object > { { "cards", c.Player.Cards.Select( x => ( object )x.ToJson() ).ToList() } } },
			{ "sellCard", SellCard },
			{ "lockCard", LockCard },
			{ "setTeam", SetTeam },
			{ "mergeCard", MergeCard },
			{ "evolutionCard", EvolutionCard },
			{ "getAlbum", Album },
			{ "setTemporary", SetTemporary },
			{ "getTemporary", Temporary },
			// クエスト
			{ "startQuest", StartQuest },
			{ "endQuest", EndQuest },
			{ "roundContinue", c => { c.Player.PayGem( Json.Long( c.Player.Master.Rows( "shop_item_list" ).FirstOrDefault( r => Json.Long( r, "shop_item_no" ) == 5 ), "cost" ) ); return new Dictionary< string, object > { { "numContinue", c.Int( "continueCnt" ) + 1 }, { "player", c.Player.PlayerJson() } }; } },
			// ガチャ
			{ "doGacha", DoGacha },
			{ "getGachaCardList", GachaCardList },
			// プレゼント
			{ "getGiftList", c => new Dictionary< string, object > { { "gift", c.Player.Gifts.Select( g => ( object )g.ToJson() ).ToList() } } },
			{ "getLostList", c => new Dictionary< string, object > { { "gift", c.Player.ReceivedGifts.Select( g => ( object )g.ToJson() ).ToList() } } },
			{ "setGift", SetGift },
			// ミッション
			{ "getMissionList", c => new Dictionary< string, object > { { "missions", c.Player.MissionsJson() } } },
			{ "setMissionReward", SetMissionReward },
			// フレンド
			{ "searchFriend", c => Other( c ).ToHelperJson( Player.Date( Player.Now() ) ) },
			{ "sendFriendRequest", c => FriendStatus( c, new[] { 0 }, 1 ) },
			{ "cancelFriendRequest", c => FriendStatus( c, new[] { 1 }, 0 ) },
			{ "acceptFriendRequest", c => FriendStatus( c, new[] { 2 }, 3 ) },
			{ "denyFriendRequest", c => FriendStatus( c, new[] { 2 }, 0 ) },
			{ "removeFriend", c => FriendStatus( c, new[] { 3 }, 0 ) },
			{ "invite", Invite },
			{ "getInviteCnt", c => new Dictionary< string, object > { { "inviteCnt", c.Player.InviteCnt }, { "inviteFlag", c.Player.InvitedBy.Length > 0 ? 1 : 0 } } },
			// 対人戦
			{ "getPvpData", PvpData },
			{ "getPvpRivalList", c => c.Player.Others.Select( o => ( object )Rival( o, rivalBonus( c.Player, o ) ) ).ToList() },
			{ "startPvp", StartPvp },
			{ "endPvp", EndPvp },
			{ "getPvpRankingMonth", Ranking },
			{ "getPvpRankingEvent", Ranking },
			// ショップ
			{ "buy", Buy },
			{ "buyZeni", BuyZeni },
			// 地区ボーナス・マップ
			{ "setAreaAbility", SetAreaAbility },
			{ "unlockAreaAbility", UnlockAreaAbility },
			{ "getMapItem", GetMapItem },
			// お知らせ・サポート
			{ "getInfoList", InfoList },
			{ "getSupport", c => new Dictionary< string, object > { { "key", c.Player.UserloginId + "-" + c.Str( "applicationVersion" ) } } },
			// ストア(課金)
			{ "getItemInfo", c => new Dictionary< string, object > { { "items", Products.Select( x => ( object )new Dictionary< string, object >( x ) ).ToList() } } },
			{ "acceptReceipt", AcceptSignature },
			{ "acceptSignature", AcceptSignature },
			{ "checkIabFlow", c => IabFlow( c, true ) },
			{ "checkOverLimit", c => IabFlow( c, false ) },
			{ "setAgeGrade", c => { c.Player.AgeGrade = AgeGrade( c ); return IabFlow( c, false ); } },
			{ "setIabAgeGrade", c => { c.Player.AgeGrade = AgeGrade( c ); return IabFlow( c, true ); } },
		};

		// ---- ログイン -------------------------------------------------------------

		/// <summary>The name as the server keeps it (trimmed), or null when it is refused.</summary>
		private static string checkName( string _name, out string _error )
		{
			string name = ( _name ?? string.Empty ).Trim();
			_error = null;
			if( name.Length <= 0 )
			{
				_error = "名前を入力してください。";
			}
			else if( name.Length > 10 )
			{
				_error = "名前は10文字以内で入力してください。";
			}
			return _error == null ? name : null;
		}

		private static object ConfirmName( Call c )
		{
			string error;
			string name = checkName( c.Str( "playerName" ), out error );
			if( name == null )
			{
				c.Response[ "errorMessage" ] = error;
				return new Dictionary< string, object > { { "result", 0 }, { "playerName", c.Str( "playerName" ).Trim() } };
			}
			return new Dictionary< string, object > { { "result", 1 }, { "playerName", name } };
		}

		private static object Signup( Call c )
		{
			string error;
			string name = checkName( c.Str( "playerName" ), out error );
			if( name == null )
			{
				throw new ApiError( BAD, error );
			}
			Player p = c.Player;
			p.Name = name;
			p.UserloginId = ( 100000000 + random.Next( 900000000 ) ).ToString();
			p.FriendCode = ( 10000000 + random.Next( 90000000 ) ).ToString();
			p.Password = Guid.NewGuid().ToString( "N" );
			p.RegistTime = Player.Now();
			return new Dictionary< string, object > { { "userloginId", p.UserloginId }, { "friendCode", p.FriendCode }, { "password", p.Password } };
		}

		private static object Authorize( Call c )
		{
			Player p = c.Player;
			if( p.UserloginId.Length <= 0 || c.Str( "userloginId" ) != p.UserloginId || c.Str( "password" ) != p.Password )
			{
				throw new ApiError( NOT_FOUND, "ユーザー情報が見つかりません。" );
			}
			if( p.Banned )
			{
				throw new ApiError( Server.STATUS_ACCOUNT_BAN, "このアカウントは利用停止中です。" );
			}
			c.Response[ "masterNo" ] = c.Server.MasterNo;
			c.Response[ "masterUrl" ] = c.Server.BaseUrl + "master";
			c.Server.addManifests( c.Response );
			return new Dictionary< string, object > { { "userloginId", p.UserloginId }, { "friendCode", p.FriendCode } };
		}

		/// <summary>引き継ぎ: フレンドコードと設定済みの引き継ぎパスワードが合えば、この端末用の認証キーを出す。</summary>
		private static object Inheritance( Call c )
		{
			Player p = c.Player;
			if( p.InheritPassword.Length <= 0 || c.Str( "friendCode" ) != p.FriendCode || c.Str( "password" ) != p.InheritPassword )
			{
				throw new ApiError( NOT_FOUND, "引き継ぎ情報が正しくありません。" );
			}
			p.Password = Guid.NewGuid().ToString( "N" );
			return new Dictionary< string, object > { { "userloginId", p.UserloginId }, { "friendCode", p.FriendCode }, { "password", p.Password } };
		}

		// ---- ユーザー -------------------------------------------------------------

		private static object SetPlayerName( Call c )
		{
			string error;
			string name = checkName( c.Str( "playerName" ), out error );
			if( name == null )
			{
				c.Response[ "errorMessage" ] = error;
				return new Dictionary< string, object > { { "result", 0 }, { "playerName", c.Player.Name } };
			}
			c.Player.Name = name;
			return new Dictionary< string, object > { { "result", 1 }, { "playerName", name } };
		}

		private static object SetComment( Call c )
		{
			string comment = c.Str( "comment" ).Trim();
			if( comment.Length > 30 )
			{
				c.Response[ "errorMessage" ] = "コメントは30文字以内で入力してください。";
				return new Dictionary< string, object > { { "result", 0 }, { "comment", c.Player.Comment } };
			}
			c.Player.Comment = comment;
			return new Dictionary< string, object > { { "result", 1 }, { "comment", comment } };
		}

		/// <summary>引き継ぎパスワードの設定: 引き継ぎで入力するコード(inheritance が照らし合わせるフレンドコード)を返す。</summary>
		private static object SetPassword( Call c )
		{
			string password = c.Str( "inheritPassword" );
			if( password.Length < 4 )
			{
				throw new ApiError( BAD, "パスワードは4文字以上で入力してください。" );
			}
			c.Player.InheritPassword = password;
			c.Player.CountMission( Player.MISSION_TAKEOVER );
			return new Dictionary< string, object > { { "result", 1 }, { "transCode", c.Player.FriendCode } };
		}

		// ---- カード ---------------------------------------------------------------

		private static ServerCard ownCard( Call c, long _serial )
		{
			ServerCard card = c.Player.FindCard( _serial );
			if( card == null )
			{
				throw new ApiError( NOT_FOUND, "キャラが見つかりません。" );
			}
			return card;
		}

		/// <summary>Cards that may be given up (sold or used as material): owned, not locked, not in a team.</summary>
		private static List< ServerCard > materials( Call c, string _key )
		{
			List< long > team = c.Player.TeamSerials();
			List< ServerCard > list = new List< ServerCard >();
			foreach( object serial in c.List( _key ) )
			{
				ServerCard card = ownCard( c, Convert.ToInt64( serial ) );
				if( card.IsLock == 1 || team.Contains( card.Serial ) )
				{
					throw new ApiError( BAD, "ロック中またはチームのキャラは選べません。" );
				}
				list.Add( card );
			}
			if( list.Count == 0 )
			{
				throw new ApiError( BAD, "キャラが選ばれていません。" );
			}
			return list;
		}

		private static Dictionary< string, object > zeni( long _before, long _after )
		{
			return new Dictionary< string, object > { { "before", _before.ToString() }, { "after", _after.ToString() } };
		}

		private static object SellCard( Call c )
		{
			List< ServerCard > cards = materials( c, "cardSerials" );
			long before = c.Player.Zeni;
			int total = cards.Sum( x => x.Price );
			cards.ForEach( x => c.Player.Cards.Remove( x ) );
			c.Player.Zeni += total;
			return new Dictionary< string, object > {
				{ "cardDel", new Dictionary< string, object > { { "cardSerial", cards.Select( x => ( object )x.Serial.ToString() ).ToList() } } },
				{ "totalPrice", total }, { "zeni", zeni( before, c.Player.Zeni ) },
			};
		}

		private static object LockCard( Call c )
		{
			ServerCard card = ownCard( c, c.Long( "cardSerial" ) );
			card.IsLock = c.Int( "isLock" ) == 1 ? 1 : 0;
			return new Dictionary< string, object > { { "cardSerial", card.Serial }, { "isLock", card.IsLock } };
		}

		/// <summary>チーム名などに使えない語。</summary>
		private static readonly string[] NgWords = { "ばか", "バカ", "あほ", "アホ", "しね", "死ね" };

		private static object SetTeam( Call c )
		{
			Dictionary< string, object > team = c.Dict( "team" );
			List< object > teams = team != null ? team.GetValueOrDefault( "teams" ) as List< object > : null;
			if( teams == null )
			{
				throw new ApiError( BAD, "チームが正しくありません。" );
			}
			List< object > ngTeams = new List< object >();
			foreach( Dictionary< string, object > t in teams )
			{
				foreach( Dictionary< string, object > member in ( t.GetValueOrDefault( "cards" ) as List< object > ) ?? new List< object >() )
				{
					if( Json.Long( member, "cardSerial" ) > 0 )
					{
						ownCard( c, Json.Long( member, "cardSerial" ) );
					}
				}
				// 空の名前、NGワードを含む名前は通さず、チーム番号の名前を返す。
				string name = Json.Str( t, "name" ).Trim();
				if( name.Length == 0 || NgWords.Any( w => name.Contains( w ) ) )
				{
					ngTeams.Add( new Dictionary< string, object > { { "teamNo", Json.Long( t, "teamNo" ) }, { "name", "チーム" + Json.Long( t, "teamNo" ) } } );
				}
			}
			Dictionary< string, object > result = new Dictionary< string, object >();
			if( ngTeams.Count > 0 )
			{
				result[ "ngTeams" ] = ngTeams;
				return result;
			}
			c.Player.Team = team;
			c.Player.StepOn( 300, 350 );	// チュートリアル: 編成
			result[ "team" ] = team;
			result[ "player" ] = c.Player.PlayerJson();
			return result;
		}

		private static Dictionary< string, object > cardRow( Call c, int _itemNo )
		{
			return c.Player.Master.Rows( "card" ).FirstOrDefault( r => Json.Long( r, "item_no" ) == _itemNo ) ?? new Dictionary< string, object >();
		}

		/// <summary>
		/// 合成: 経験値は素材ごとに base_exp×レベル、レベルはカード成長表(レア度・成長タイプ)の累計経験値から、能力は最小から最大へレベルに比例。
		/// 費用はレア度の merge_zeni×強化するキャラのレベル×素材数。
		/// </summary>
		private static object MergeCard( Call c )
		{
			ServerCard target = ownCard( c, c.Long( "cardSerial" ) );
			List< ServerCard > list = materials( c, "materialSerials" );
			if( list.Contains( target ) )
			{
				throw new ApiError( BAD, "強化するキャラは素材にできません。" );
			}
			Dictionary< string, object > row = cardRow( c, target.ItemNo );
			Dictionary< string, object > rare = c.Player.Master.Rows( "rare" ).FirstOrDefault( r => Json.Long( r, "rare_no" ) == Json.Long( row, "rare_no" ) ) ?? new Dictionary< string, object >();
			long cost = Json.Long( rare, "merge_zeni" ) * target.Level * list.Count;
			if( c.Player.Zeni < cost )
			{
				throw new ApiError( BAD, "ゼニーが足りません。" );
			}
			long before = c.Player.Zeni;
			c.Player.Zeni -= cost;
			list.ForEach( x => c.Player.Cards.Remove( x ) );
			c.Player.CountMission( Player.MISSION_MERGE );

			int levelMax = Math.Max( 1, ( int )Json.Long( row, "card_level_max" ) );
			// 大成功: m_merge_bonus の行(1 は通常)を引き、経験値にその倍率。
			List< Dictionary< string, object > > bonuses = c.Player.Master.Rows( "merge_bonus" ).OrderBy( r => Json.Long( r, "merge_bonus_no" ) ).ToList();
			Dictionary< string, object > bonus = bonuses.Count == 0 ? null : bonuses[ Math.Max( 0, random.Next( 10 ) - ( 10 - bonuses.Count ) ) ];
			double bonusRate = bonus != null ? Convert.ToDouble( bonus[ "merge_bonus" ] ) : 1.0;
			target.Exp += ( int )( list.Sum( x => ( int )Json.Long( cardRow( c, x.ItemNo ), "base_exp" ) * x.Level ) * bonusRate );
			MergeStyles( c.Player, target, list, campaignRate( c, 12 ) );
			List< Dictionary< string, object > > growth = c.Player.Master.Rows( "card_growth" ).Where( r => Json.Long( r, "rare_no" ) == Json.Long( row, "rare_no" ) && Json.Long( r, "growth_no" ) == Json.Long( row, "growth_no" ) ).ToList();
			Func< int, long > needExp = level => growth.Where( r => Json.Long( r, "card_level" ) < level ).Sum( r => Json.Long( r, "level_exp" ) );
			while( target.Level < levelMax && target.Exp >= needExp( target.Level + 1 ) )
			{
				target.Level++;
			}
			// 能力: 最小 + (最大 - 最小) × 成長表のそのレベルの growth_rate。同じキャラの素材1枚ごとに限界突破(上限まで)。
			Dictionary< string, object > rate = growth.FirstOrDefault( r => Json.Long( r, "card_level" ) == target.Level );
			double growthRate = rate != null ? Convert.ToDouble( rate[ "growth_rate" ] ) : 0.0;
			Func< string, int > grow = name => {
				int min = ( int )Json.Long( row, name + "_min" ), max = ( int )Json.Long( row, name + "_max" );
				return min + ( int )( ( max - min ) * growthRate );
			};
			target.Attack = grow( "attack" );
			target.Hp = grow( "hp" );
			target.Recover = grow( "recover" );
			int same = list.Count( x => Json.Long( cardRow( c, x.ItemNo ), "chara_no" ) == Json.Long( row, "chara_no" ) );
			target.LbAttack = ( int )Math.Min( Json.Long( row, "limitbreak_attack_max" ), target.LbAttack + same * Json.Long( row, "limitbreak_attack_rise_value" ) );
			target.LbHp = ( int )Math.Min( Json.Long( row, "limitbreak_hp_max" ), target.LbHp + same * Json.Long( row, "limitbreak_hp_rise_value" ) );
			target.LbRecover = ( int )Math.Min( Json.Long( row, "limitbreak_recover_max" ), target.LbRecover + same * Json.Long( row, "limitbreak_recover_rise_value" ) );
			return new Dictionary< string, object > {
				{ "cardAdd", target.ToJson() },
				{ "cardDel", new Dictionary< string, object > { { "cardSerial", list.Select( x => ( object )x.Serial.ToString() ).ToList() } } },
				{ "zeni", zeni( before, c.Player.Zeni ) }, { "bonusNo", Json.Long( bonus, "merge_bonus_no" ) }, { "team", c.Player.Team },
			};
		}

		/// <summary>The rate of the running campaign of a type (CampaignType) among the request's campaignNos, 1 if none.</summary>
		private static float campaignRate( Call c, int _type )
		{
			DateTime now = Player.Now(), begin, end;
			Dictionary< string, object > campaign = c.Player.Master.Rows( "campaign" ).FirstOrDefault( r => Json.Long( r, "campaign_type" ) == _type
				&& c.List( "campaignNos" ).Any( n => Convert.ToInt64( n ) == Json.Long( r, "campaign_no" ) )
				&& DateTime.TryParse( Json.Str( r, "begin_date" ), out begin ) && DateTime.TryParse( Json.Str( r, "end_date" ), out end ) && begin <= now && now <= end );
			return campaign != null ? Convert.ToSingle( campaign[ "campaign_value" ] ) : 1.0f;
		}

		/// <summary>
		/// 合成のスタイル経験値(クライアントの予想 Calc.CalcSkillStyleLvup と同じ): 素材のスタイルが強化するキャラのスタイルと同じなら、
		/// 100 × 素材の style_exp_uprate × 素材のそのスタイルのレベル(× キャンペーン倍率)。レベルは 1 + 経験値 / 100(下がらない)。
		/// </summary>
		public static void MergeStyles( Player _player, ServerCard _target, List< ServerCard > _materials, float _rate )
		{
			Func< int, int > gain = styleNo => styleNo <= 0 ? 0 : _materials.Sum( m => {
				double uprate = Convert.ToDouble( _player.Master.Rows( "card" ).FirstOrDefault( r => Json.Long( r, "item_no" ) == m.ItemNo )?.GetValueOrDefault( "style_exp_uprate" ) ?? 0 );
				return ( m.Style1No == styleNo ? ( int )( 100 * uprate * m.Style1Lv ) : 0 ) + ( m.Style2No == styleNo ? ( int )( 100 * uprate * m.Style2Lv ) : 0 );
			} );
			_target.Style1Exp += ( int )( gain( _target.Style1No ) * _rate );
			_target.Style2Exp += ( int )( gain( _target.Style2No ) * _rate );
			_target.Style1Lv = Math.Max( _target.Style1Lv, 1 + _target.Style1Exp / 100 );
			_target.Style2Lv = Math.Max( _target.Style2Lv, 1 + _target.Style2Exp / 100 );
		}

		/// <summary>進化: 最大レベルのキャラが、マスターの進化表の素材とゼニーを払い、次のキャラになる(元のキャラは無くなる)。</summary>
		private static object EvolutionCard( Call c )
		{
			ServerCard card = ownCard( c, c.Long( "cardSerial" ) );
			Dictionary< string, object > evolution = c.Player.Master.Rows( "evolution" ).FirstOrDefault( r => Json.Long( r, "item_no" ) == card.ItemNo );
			if( evolution == null )
			{
				throw new ApiError( BAD, "このキャラは進化できません。" );
			}
			// 進化先は要求の emissionItemNo(進化表のこのキャラの next_emission_item_no のどれか)。
			Dictionary< string, object > emission = c.Player.Master.Rows( "evolution" ).Any( r => Json.Long( r, "item_no" ) == card.ItemNo && Json.Long( r, "next_emission_item_no" ) == c.Long( "emissionItemNo" ) )
				? c.Player.Master.Rows( "emission_item" ).FirstOrDefault( r => Json.Long( r, "emission_item_no" ) == c.Long( "emissionItemNo" ) ) : null;
			if( emission == null )
			{
				throw new ApiError( BAD, "このキャラは進化できません。" );
			}
			if( card.Level < Json.Long( cardRow( c, card.ItemNo ), "card_level_max" ) )
			{
				throw new ApiError( BAD, "レベルが最大ではありません。" );
			}
			long cost = Json.Long( evolution, "zeni" );
			for( int i = 1; i <= 5; i++ )
			{
				int itemNo = ( int )Json.Long( evolution, "evolution_item_no" + i ), cnt = ( int )Json.Long( evolution, "evolution_item_cnt" + i );
				if( itemNo > 0 && ( !c.Player.Items.ContainsKey( itemNo ) || c.Player.Items[ itemNo ] < cnt ) )
				{
					throw new ApiError( BAD, "素材が足りません。" );
				}
			}
			if( c.Player.Zeni < cost )
			{
				throw new ApiError( BAD, "ゼニーが足りません。" );
			}
			for( int i = 1; i <= 5; i++ )
			{
				int itemNo = ( int )Json.Long( evolution, "evolution_item_no" + i );
				if( itemNo > 0 )
				{
					c.Player.Items[ itemNo ] -= ( int )Json.Long( evolution, "evolution_item_cnt" + i );
				}
			}
			long before = c.Player.Zeni;
			c.Player.Zeni -= cost;
			c.Player.Cards.Remove( card );
			ServerCard evolved = c.Player.NewCard( emission );
			c.Player.Cards.Add( evolved );
			c.Player.CountMission( Player.MISSION_EVOLUTION );
			return new Dictionary< string, object > { { "zeni", zeni( before, c.Player.Zeni ) }, { "card", new List< object > { evolved.ToJson() } }, { "items", c.Player.ItemsJson() }, { "missions", c.Player.MissionsJson() } };
		}

		/// <summary>図鑑: 持っているキャラ(getStatus 2)と、見たが持っていないキャラ(getStatus 1: 図鑑は灰色で出す)。</summary>
		private static object Album( Call c )
		{
			List< int > owned = c.Player.Cards.Select( x => x.ItemNo ).Distinct().ToList();
			Func< int, int, object > entry = ( itemNo, status ) => new Dictionary< string, object > { { "itemNo", itemNo }, { "getStatus", status } };
			return new Dictionary< string, object > { { "cards", owned.Select( n => entry( n, 2 ) ).Concat( c.Player.Seen.Except( owned ).Select( n => entry( n, 1 ) ) ).ToList() } };
		}

		/// <summary>ルームから受け取る: 選んだキャラを一時保管から所持へ、空き枠まで。</summary>
		private static object SetTemporary( Call c )
		{
			List< ServerCard > taken = c.List( "cardSerials" ).Select( s => c.Player.Temporary.FirstOrDefault( x => x.Serial == Convert.ToInt64( s ) ) ).ToList();
			if( taken.Count == 0 || taken.Any( x => x == null ) )
			{
				throw new ApiError( NOT_FOUND, "キャラが見つかりません。" );
			}
			if( c.Player.Cards.Count + taken.Count > c.Player.CharaMax )
			{
				throw new ApiError( BAD, "キャラの所持数の上限を超えます。" );
			}
			foreach( ServerCard card in taken )
			{
				c.Player.Temporary.Remove( card );
				c.Player.Cards.Add( card );
			}
			// ルームのページと、所持へ移ったキャラ(クライアントはカード一覧に足す)。
			Dictionary< string, object > result = ( Dictionary< string, object > )Temporary( c );
			result[ "card" ] = taken.Select( x => ( object )x.ToJson() ).ToList();
			return result;
		}

		private static object Temporary( Call c )
		{
			List< object > room = c.Player.Temporary.Select( x => ( object )x.ToJson() ).ToList();
			return new Dictionary< string, object > { { "pager", new Dictionary< string, object > { { "room", room }, { "page", 1 }, { "totalPage", room.Count > 0 ? 1 : 0 } } } };
		}

		// ---- クエスト -------------------------------------------------------------

		/// <summary>クエスト開始: スタミナを払い、ラウンドと敵をマスターのラウンド表から、チームは選んだチームから。</summary>
		private static object StartQuest( Call c )
		{
			int questNo = c.Int( "questNo" );
			if( !c.Player.Quests.ContainsKey( questNo ) )
			{
				throw new ApiError( BAD, "このクエストはまだ解放されていません。" );
			}
			Dictionary< string, object > quest = c.Player.Master.Rows( "quest" ).FirstOrDefault( r => Json.Long( r, "quest_no" ) == questNo ) ?? new Dictionary< string, object >();
			int vit = ( int )Json.Long( quest, "vit" );
			if( c.Player.Stamina < vit )
			{
				throw new ApiError( BAD, "スタミナが足りません。" );
			}
			Dictionary< string, object > team = ( ( List< object > )c.Player.Team[ "teams" ] ).Cast< Dictionary< string, object > >().FirstOrDefault( t => Json.Long( t, "teamNo" ) == c.Long( "teamNo" ) );
			if( team == null )
			{
				throw new ApiError( BAD, "チームが見つかりません。" );
			}
			c.Player.Stamina -= vit;
			c.Player.BattleNo++;
			c.Player.QuestInPlay = questNo;
			c.Player.PvpEventInPlay = 0;
			c.Player.BattleDrops.Clear();
			// 敵ごとのドロップ: その敵のドロップ表から重みで1つ(バトル番号から決まる乱数)。
			Random random = new Random( c.Player.BattleNo );

			List< object > rounds = new List< object >();
			foreach( Dictionary< string, object > round in c.Player.Master.Rows( "round" ).Where( r => Json.Long( r, "quest_no" ) == questNo ).OrderBy( r => Json.Long( r, "round_no" ) ) )
			{
				List< object > enemies = new List< object >();
				for( int i = 1; i <= 6; i++ )
				{
					// 6枠とも送る(空き枠は enemyNo 0)。クライアントは6枠を読む。
					long enemyNo = Json.Long( round, "enemy_no" + i );
					enemies.Add( enemyNo > 0 ? new Dictionary< string, object > { { "enemyNo", enemyNo }, { "dropList", Drop( c.Player, enemyNo, random ) } } : new Dictionary< string, object > { { "enemyNo", 0 } } );
				}
				rounds.Add( new Dictionary< string, object > { { "enemyData", enemies } } );
			}
			// 6枠: チームの1～5番(空きは itemNo 0)と、6番目にヘルパー(シリアルを負にして印にする)。
			// チュートリアル中(ステップ1000未満)はヘルパーが3番目(位置2)の席に入る: チュートリアルのバトル(BattleTutorial)はそこを案内する。
			int helperAt = c.Player.Step < 1000 ? 2 : 5;
			List< object > members = new List< object >();
			for( int slot = 1; slot <= 6; slot++ )
			{
				Dictionary< string, object > member = ( ( List< object > )team[ "cards" ] ).Cast< Dictionary< string, object > >().FirstOrDefault( m => Json.Long( m, "slotNo" ) == slot );
				ServerCard card = member != null && slot <= 5 ? c.Player.FindCard( Json.Long( member, "cardSerial" ) ) : null;
				members.Add( card != null ? card.ToBattleJson() : new Dictionary< string, object > { { "cardSerial", 0 }, { "itemNo", 0 } } );
			}
			Dictionary< string, object > helper = c.Dict( "helper" ) ?? new Dictionary< string, object >();
			members[ helperAt ] = Json.Long( helper, "itemNo" ) <= 0 ? members[ helperAt ] : new Dictionary< string, object > {
				{ "cardSerial", -Math.Max( 1, Math.Abs( Json.Long( helper, "cardSerial" ) ) ) }, { "itemNo", Json.Long( helper, "itemNo" ) }, { "cardLevel", Json.Long( helper, "cardLevel" ) },
				{ "attack", Json.Long( helper, "attack" ) + Json.Long( helper, "limitbreakAttack" ) }, { "hp", Json.Long( helper, "hp" ) + Json.Long( helper, "limitbreakHp" ) }, { "recover", Json.Long( helper, "recover" ) + Json.Long( helper, "limitbreakRecover" ) },
				{ "styleNo1", Json.Long( helper, "style1No" ) }, { "styleLevel1", Json.Long( helper, "style1Lv" ) }, { "styleNo2", Json.Long( helper, "style2No" ) }, { "styleLevel2", Json.Long( helper, "style2Lv" ) },
				{ "specialAttackLevel", Json.Long( helper, "specialAttackLevel" ) }, { "dropPoint", 0 },
			};
			return new Dictionary< string, object > {
				{ "battleNo", c.Player.BattleNo }, { "roundData", rounds }, { "teamParam", new Dictionary< string, object > { { "cards", members } } }, { "player", c.Player.PlayerJson() },
			};
		}

		private static List< object > Drop( Player _player, long _enemyNo, Random _random )
		{
			Dictionary< string, object > enemy = _player.Master.Rows( "enemy" ).FirstOrDefault( r => Json.Long( r, "enemy_no" ) == _enemyNo ) ?? new Dictionary< string, object >();
			List< Dictionary< string, object > > table = _player.Master.Rows( "drop" ).Where( r => Json.Long( r, "drop_group_no" ) == Json.Long( enemy, "drop_group_no" ) ).ToList();
			long total = table.Sum( r => Json.Long( r, "drop_weight" ) );
			if( total <= 0 )
			{
				return new List< object >();
			}
			long pick = ( long )( _random.NextDouble() * total );
			Dictionary< string, object > row = table.First( r => ( pick -= Json.Long( r, "drop_weight" ) ) < 0 );
			Dictionary< string, object > drop = new Dictionary< string, object > {
				{ "itemNo", Json.Long( row, "emission_item_no" ) }, { "itemCnt", Json.Long( row, "drop_cnt" ) }, { "cardLevel", 1 }, { "charaStyleNo1", 0 }, { "charaStyleNo2", 0 },
			};
			_player.BattleDrops.Add( drop );
			return new List< object > { drop };
		}

		/// <summary>
		/// クエスト終了: 今のバトルの結果だけ受け付ける。勝てば敵の落としたもの(ゼニー、キャラ、アイテム)と経験値を得てクエストをクリアにし、次のクエストを解放する。チャレンジの状態(Player.ClearChallenges)も返し、初クリアと初めて達成したチャレンジの報酬を渡す。
		/// </summary>
		private static object EndQuest( Call c )
		{
			Player p = c.Player;
			if( c.Int( "battleNo" ) != p.BattleNo || !p.Quests.ContainsKey( c.Int( "questNo" ) ) )
			{
				throw new ApiError( BAD, "バトル情報が正しくありません。" );
			}
			int questNo = c.Int( "questNo" );
			bool firstClear = false;
			List< object > drops = new List< object >(), cards = new List< object >();
			if( c.Int( "result" ) == 1 )
			{
				firstClear = p.Quests[ questNo ] == 0;
				p.Quests[ questNo ] = 1;
				p.AddFame( questNo, firstClear );
				p.StepOn( 100, 200, 200, 300, 400, 500 );	// チュートリアル: 1～3戦目
				p.CountMission( Player.MISSION_QUEST_CLEAR, questNo );
				p.CountMission( Player.MISSION_EPISODE_CLEAR, ( int )Json.Long( p.Master.Rows( "quest" ).FirstOrDefault( r => Json.Long( r, "quest_no" ) == questNo ), "episode_no" ) );
				foreach( Dictionary< string, object > drop in p.BattleDrops )
				{
					cards.AddRange( p.Give( ( int )Json.Long( drop, "itemNo" ), ( int )Json.Long( drop, "itemCnt" ), null, true ) );
					drops.Add( drop );
				}
				Dictionary< string, object > quest = p.Master.Rows( "quest" ).FirstOrDefault( r => Json.Long( r, "quest_no" ) == questNo ) ?? new Dictionary< string, object >();
				p.Exp += ( int )Json.Long( quest, "player_exp" );
				// レベルはマスターのプレイヤーレベル表(level_exp: そのレベルになる累計経験値)で上がる
				Dictionary< string, object > nextLevel;
				while( ( nextLevel = p.Master.Rows( "player_level" ).FirstOrDefault( r => Json.Long( r, "level_no" ) == p.Level + 1 ) ) != null && p.Exp >= Json.Long( nextLevel, "level_exp" ) )
				{
					p.Level++;
				}
				p.NeedExp = nextLevel != null ? ( int )Json.Long( nextLevel, "level_exp" ) : p.Exp;
				Dictionary< string, object > next = p.Master.Rows( "quest" ).Where( r => Json.Long( r, "quest_no" ) > questNo ).OrderBy( r => Json.Long( r, "quest_no" ) ).FirstOrDefault();
				if( next != null && !p.Quests.ContainsKey( ( int )Json.Long( next, "quest_no" ) ) )
				{
					p.Quests[ ( int )Json.Long( next, "quest_no" ) ] = 0;
				}
			}
			p.CountMission( Player.MISSION_QUEST_PLAY, questNo );
			int[] challenges = p.ClearChallenges( questNo, c.Int( "result" ) == 1, c.Dict( "stats" ) );
			// 報酬: 初クリアでクエストの初回報酬、初めて達成したチャレンジ(状態2)でその報酬。QuestInfo が示すとおり報酬グループの最初の行。
			Dictionary< string, object > questRow = p.Master.Rows( "quest" ).FirstOrDefault( r => Json.Long( r, "quest_no" ) == questNo );
			List< long > rewardGroups = new List< long >();
			if( firstClear )
			{
				rewardGroups.Add( Json.Long( questRow, "quest_first_reward_group_no" ) );
			}
			for( int i = 0; i < 4; i++ )
			{
				if( challenges[ i ] == 2 )
				{
					rewardGroups.Add( Json.Long( p.Challenge( questRow, i ), "quest_reward_group_no" ) );
				}
			}
			foreach( long group in rewardGroups )
			{
				Dictionary< string, object > reward = p.Master.Rows( "quest_reward" ).FirstOrDefault( r => Json.Long( r, "quest_reward_group_no" ) == group );
				cards.AddRange( p.GiveEmission( Json.Long( reward, "emission_item_no" ), Math.Max( 1, ( int )Json.Long( reward, "drop_cnt" ) ) ) );
			}
			p.BattleNo++;
			p.QuestInPlay = 0;
			p.BattleDrops.Clear();
			return new Dictionary< string, object > { { "firstClear", firstClear ? 1 : 0 }, { "challenges", challenges }, { "drops", drops }, { "card", cards }, { "items", p.ItemsJson() }, { "player", p.PlayerJson() }, { "quests", p.QuestsJson() },
				{ "area", p.AreaJson() }, { "missions", p.MissionsJson() }, { "eventBattles", p.EventBattlesJson() } };
		}

		// ---- ガチャ ---------------------------------------------------------------

		/// <summary>ガチャ: 引き方(1回/まとめて)の消費アイテムを払い、その枚数のキャラを得る。</summary>
		private static object DoGacha( Call c )
		{
			Dictionary< string, object > detail = c.Player.Master.Rows( "gacha_detail" ).FirstOrDefault( r => Json.Long( r, "gacha_detail_no" ) == c.Long( "gachaDetailNo" ) );
			int doNo = c.Int( "gachaDoNo" );
			string prefix = detail == null ? null : Json.Long( detail, "gacha_do1_no" ) == doNo ? "gacha_do1_" : Json.Long( detail, "gacha_do2_no" ) == doNo ? "gacha_do2_" : null;
			if( prefix == null )
			{
				throw new ApiError( BAD, "このガチャは引けません。" );
			}
			int count = Math.Max( 1, ( int )Json.Long( detail, prefix + "cnt" ) );
			int useItemNo = ( int )Json.Long( detail, prefix + "useitem_no" ), useCnt = ( int )Json.Long( detail, prefix + "useitem_cnt" );
			if( useItemNo == Player.GEM )
			{
				c.Player.PayGem( useCnt );
			}
			else if( useItemNo > 0 )
			{
				if( !c.Player.Items.ContainsKey( useItemNo ) || c.Player.Items[ useItemNo ] < useCnt )
				{
					throw new ApiError( BAD, "チケットが足りません。" );
				}
				c.Player.Items[ useItemNo ] -= useCnt;
			}
			List< int > pool = gachaPool( c, detail );
			List< object > cards = new List< object >();
			List< object > temp = new List< object >();		// 所持数が一杯で一時保管(ルーム)へ行ったキャラ
			HashSet< int > owned = new HashSet< int >( c.Player.Cards.Select( x => x.ItemNo ) );
			for( int i = 0; i < count && pool.Count > 0; i++ )
			{
				int itemNo = pool[ random.Next( pool.Count ) ];
				bool isNew = !owned.Contains( itemNo );
				owned.Add( itemNo );
				int tempBefore = temp.Count;
				List< object > given = c.Player.Give( itemNo, 1, temp );
				foreach( Dictionary< string, object > card in given.Concat( temp.Skip( tempBefore ) ) )
				{
					card[ "isNewAlbum" ] = isNew ? 1 : 0;
				}
				cards.AddRange( given );
			}
			c.Player.GachaPlayCnt[ doNo ] = ( c.Player.GachaPlayCnt.ContainsKey( doNo ) ? c.Player.GachaPlayCnt[ doNo ] : 0 ) + 1;
			c.Player.CountMission( Player.MISSION_GACHA );
			c.Player.StepOn( 500, 600 );	// チュートリアル: ガチャ
			return new Dictionary< string, object > {
				{ "card", cards }, { "temp", temp }, { "player", c.Player.PlayerJson() }, { "items", c.Player.ItemsJson() },
				{ "gacha", new List< object > { new Dictionary< string, object > { { "gachaDoNo", doNo }, { "gachaPlayCnt", c.Player.GachaPlayCnt[ doNo ] } } } },
			};
		}

		/// <summary>The cards a gacha gives: its pickups, or else every card of the master.</summary>
		private static List< int > gachaPool( Call c, Dictionary< string, object > _detail )
		{
			List< int > pool = new List< int >();
			for( int i = 1; _detail != null && i <= 4; i++ )
			{
				int no = ( int )Json.Long( _detail, "pickup" + i + "_cardno" );
				if( no > 0 && no < 2000000 )
				{
					pool.Add( no );
				}
			}
			if( pool.Count == 0 )
			{
				pool = c.Player.Master.Rows( "card" ).Select( r => ( int )Json.Long( r, "item_no" ) ).Where( n => n > 0 && n < 2000000 ).ToList();
			}
			return pool;
		}

		/// <summary>排出表: レア度ごと("1".."8")に重みと排出キャラ。</summary>
		private static object GachaCardList( Call c )
		{
			Dictionary< string, object > detail = c.Player.Master.Rows( "gacha_detail" ).FirstOrDefault( r => Json.Long( r, "gacha_do1_no" ) == c.Long( "gachaDoNo" ) || Json.Long( r, "gacha_do2_no" ) == c.Long( "gachaDoNo" ) );
			Dictionary< string, object > result = new Dictionary< string, object >();
			foreach( IGrouping< long, int > rare in gachaPool( c, detail ).GroupBy( n => Json.Long( cardRow( c, n ), "rare_no" ) ) )
			{
				result[ Math.Min( 8, Math.Max( 1, rare.Key ) ).ToString() ] = new Dictionary< string, object > { { "weight", rare.Count() }, { "output_cards", rare.Distinct().Select( n => ( object )n ).ToList() } };
			}
			return result;
		}

		// ---- プレゼント・ミッション ------------------------------------------------

		private static object SetGift( Call c )
		{
			List< object > received = new List< object >();
			List< object > cards = new List< object >();
			foreach( object no in c.List( "giftNos" ) )
			{
				ServerGift gift = c.Player.Gifts.FirstOrDefault( g => g.GiftNo == Convert.ToInt32( no ) );
				if( gift == null )
				{
					throw new ApiError( NOT_FOUND, "プレゼントが見つかりません。" );
				}
				cards.AddRange( c.Player.Give( gift.ItemNo, gift.ItemCnt ) );
				c.Player.Gifts.Remove( gift );
				c.Player.ReceivedGifts.Add( gift );
				received.Add( gift.GiftNo );
			}
			return new Dictionary< string, object > { { "gift", received }, { "card", cards }, { "player", c.Player.PlayerJson() }, { "items", c.Player.ItemsJson() }, { "giftNum", c.Player.Gifts.Count } };
		}

		private static object SetMissionReward( Call c )
		{
			List< ServerMission > targets = new List< ServerMission >();
			Func< string, long, ServerMission > find = ( kind, no ) => c.Player.Missions.FirstOrDefault( m => m.Kind == kind && m.MissionNo == no );
			targets.AddRange( c.List( "normal" ).Select( n => find( "normal", Convert.ToInt64( n ) ) ) );
			targets.AddRange( c.List( "daily" ).Select( d => find( "daily", Json.Long( d as Dictionary< string, object >, "missionNo" ) ) ) );
			targets.AddRange( c.List( "event" ).Select( n => find( "event", Convert.ToInt64( n ) ) ) );
			if( targets.Count == 0 || targets.Any( m => m == null || m.State != 1 ) )
			{
				throw new ApiError( BAD, "受け取れるミッションではありません。" );
			}
			List< object > cards = new List< object >();
			foreach( ServerMission mission in targets )
			{
				Dictionary< string, object > row = c.Player.Master.Rows( "mission_" + mission.Kind ).FirstOrDefault( r => Json.Long( r, "mission_no" ) == mission.MissionNo ) ?? new Dictionary< string, object >();
				cards.AddRange( c.Player.GiveEmission( mission.EmissionItemNo, Math.Max( 1, ( int )Json.Long( row, "emission_item_cnt" ) ) ) );
				mission.State = 2;
				mission.ReceivedDate = Player.Date( Player.Now() );
			}
			c.Player.StepOn( 700, 800 );	// チュートリアル: ミッション
			return new Dictionary< string, object > { { "card", cards }, { "missions", c.Player.MissionsJson() }, { "player", c.Player.PlayerJson() }, { "items", c.Player.ItemsJson() } };
		}

		// ---- フレンド・招待 --------------------------------------------------------

		private static ServerOther Other( Call c )
		{
			ServerOther other = c.Player.FindOther( c.Str( "friendCode" ) );
			if( other == null )
			{
				throw new ApiError( NOT_FOUND, "プレイヤーが見つかりません。" );
			}
			return other;
		}

		/// <summary>Moves a friend status (0 none, 1 request sent, 2 request received, 3 friend) from one of _from to _to.</summary>
		private static object FriendStatus( Call c, int[] _from, int _to )
		{
			ServerOther other = Other( c );
			if( !_from.Contains( other.FriendStatus ) )
			{
				throw new ApiError( BAD, "この操作はできません。" );
			}
			other.FriendStatus = _to;
			if( _to == 3 )
			{
				c.Player.CountMission( Player.MISSION_FRIEND );
			}
			return new Dictionary< string, object > { { "helpers", c.Player.HelpersJson() } };
		}

		private static object Invite( Call c )
		{
			if( c.Str( "friendCode" ) == c.Player.FriendCode )
			{
				throw new ApiError( BAD, "自分の招待コードは入力できません。" );
			}
			if( c.Player.InvitedBy.Length > 0 )
			{
				throw new ApiError( BAD, "招待コードは入力済みです。" );
			}
			Other( c );
			c.Player.InvitedBy = c.Str( "friendCode" );
			c.Player.Give( Player.GEM, 10 );
			c.Player.CountMission( Player.MISSION_INVITE );
			return new Dictionary< string, object > { { "player", c.Player.PlayerJson() } };
		}

		// ---- 対人戦 ---------------------------------------------------------------

		private static object PvpData( Call c )
		{
			DateTime now = Player.Now();
			List< object > list = new List< object > { new Dictionary< string, object > { { "eventNo", 1 }, { "typeNo", 1 }, { "rankingEmissionNo", 0 } } };
			List< object > events = new List< object >();
			foreach( Dictionary< string, object > row in c.Player.Master.Rows( "pvp_async" ).Where( r => Json.Long( r, "event_no" ) > 1 ) )
			{
				DateTime start, end;
				if( DateTime.TryParse( Json.Str( row, "start_date" ), out start ) && DateTime.TryParse( Json.Str( row, "end_date" ), out end ) && start <= now && now <= end )
				{
					list.Add( new Dictionary< string, object > { { "eventNo", Json.Long( row, "event_no" ) }, { "typeNo", Json.Long( row, "type_no" ) }, { "rankingEmissionNo", Json.Long( row, "ranking_emission_no" ) } } );
					// イベントに参加していれば、そのランキング(イベントポイント順)での順位とイベントポイント
					int eventNo = ( int )Json.Long( row, "event_no" );
					List< RankEntry > ranked = Ranked( c.Player, c.Player.PvpResults.Where( r => r.EventNo == eventNo ), false, 0 );
					int rank = ranked.FindIndex( e => e.Own == 1 ) + 1;
					if( rank > 0 )
					{
						events.Add( new Dictionary< string, object > { { "eventNo", eventNo }, { "rank", rank }, { "eventPt", ranked[ rank - 1 ].Score[ 0 ] } } );
					}
				}
			}
			return new Dictionary< string, object > {
				{ "pvpList", list }, { "pvpEvent", events },
				{ "pvpUser", new Dictionary< string, object > { { "gradeNo", c.Player.GradeNo }, { "starPt", c.Player.StarPt } } },
				{ "nextStar", ( c.Player.StarPt / 10 + 1 ) * 10 },
			};
		}

		/// <summary>
		/// 対戦相手のボーナス(リベンジ): 今月最後の対戦でその相手に負けていれば、勝ったときに相手の段位ぶんのスターポイントが上乗せされる。
		/// </summary>
		private static int rivalBonus( Player _player, ServerOther _other )
		{
			DateTime now = Player.Now();
			PvpResult last = _player.PvpResults.LastOrDefault( r => r.FriendCode.Length == 0 && r.RivalCode == _other.FriendCode && r.Date.Year == now.Year && r.Date.Month == now.Month );
			return last != null && last.Win == 0 ? _other.GradeNo : 0;
		}

		private static Dictionary< string, object > Rival( ServerOther _other, int _bonus )
		{
			return new Dictionary< string, object > {
				{ "friendCode", _other.FriendCode }, { "playerName", _other.Name }, { "comment", _other.Comment }, { "level", _other.Level }, { "titleNo", _other.TitleNo },
				{ "gradeNo", _other.GradeNo }, { "starPt", _other.StarPt }, { "getBonus", _bonus }, { "getPoint", 1 + _other.GradeNo },
				{ "itemNo", _other.Team[ 0 ].ItemNo }, { "cardLevel", _other.Team[ 0 ].Level },
			};
		}

		private static object StartPvp( Call c )
		{
			ServerOther rival = Other( c );
			if( c.Player.BattlePnt <= 0 )
			{
				throw new ApiError( BAD, "バトルポイントが足りません。" );
			}
			c.Player.BattlePnt--;
			c.Player.BattleNo++;
			c.Player.PvpEventInPlay = c.Int( "eventNo" );
			c.Player.QuestInPlay = 0;
			c.Player.PvpRival = rival;
			c.Player.Seen.UnionWith( rival.Team.Select( x => x.ItemNo ) );
			c.Player.CountMission( Player.MISSION_PVP );
			Dictionary< string, object > team = new Dictionary< string, object > { { "leaderSerial", rival.Team[ 0 ].Serial }, { "name", rival.Name + "のチーム" } };
			Dictionary< string, object > param = new Dictionary< string, object >();
			for( int i = 0; i < rival.Team.Count; i++ )
			{
				team[ "cardSerial" + ( i + 1 ) ] = rival.Team[ i ].Serial;
				param[ "cardSerial" + ( i + 1 ) ] = rival.Team[ i ].ToBattleJson();
			}
			team[ "cardParam" ] = param;
			return new Dictionary< string, object > {
				{ "battleNo", c.Player.BattleNo },
				{ "enemyData", new Dictionary< string, object > { { "playerName", rival.Name }, { "titleNo", rival.TitleNo }, { "level", rival.Level }, { "comment", rival.Comment }, { "team", team } } },
				{ "player", c.Player.PlayerJson() },
			};
		}

		/// <summary>対戦終了: 今のバトルの結果だけ受け付ける。勝てば相手の獲得ポイント(ライバル一覧の getPoint)を得て、負ければ相手が自分の分を得る(ランキングはこの点の順)。</summary>
		private static object EndPvp( Call c )
		{
			if( c.Int( "battleNo" ) != c.Player.BattleNo || c.Player.PvpRival == null )
			{
				throw new ApiError( BAD, "バトル情報が正しくありません。" );
			}
			int points = c.Player.StarPt;
			if( c.Int( "result" ) == 1 )
			{
				c.Player.StarPt += 1 + c.Player.PvpRival.GradeNo;
			}
			else
			{
				c.Player.PvpRival.StarPt += 1 + c.Player.GradeNo;
			}
			recordPvp( c, c.Player.StarPt - points );
			c.Player.BattleNo++;
			c.Player.PvpEventInPlay = 0;
			c.Player.PvpRival = null;
			return new Dictionary< string, object > { { "player", c.Player.PlayerJson() } };
		}

		/// <summary>Keeps the result of the PvP battle that ends (the rankings read these): a win over a rival who won the last battle this month adds
		/// its bonus; the points kept are the star points the battle gave.</summary>
		private static void recordPvp( Call c, int _points )
		{
			ServerOther rival = c.Player.PvpRival;
			int bonus = c.Int( "result" ) == 1 ? rivalBonus( c.Player, rival ) : 0;
			c.Player.StarPt += bonus;
			c.Player.PvpResults.Add( new PvpResult { RivalCode = rival.FriendCode, Date = Player.Now(), EventNo = c.Int( "eventNo" ),
				Win = c.Int( "result" ) == 1 ? 1 : 0, Point = _points + bonus, Damage = ( int )Json.Long( c.Dict( "stats" ), "givenDamage" ) } );
		}

		private const int RANKING_PAGE = 5;		// 1ページの人数

		/// <summary>
		/// ランキング: 残っている対戦の記録から、その月(getPvpRankingMonth: year, month)またはそのイベント(getPvpRankingEvent: eventNo)に
		/// 対戦した人(フレンドだけも可)を rankType(1 スターポイント, 2 勝利数, 3 最大連勝, 4 最大ダメージ)の順に、pageNo のページ(0 なら自分のいるページ)。
		/// </summary>
		private static object Ranking( Call c )
		{
			Player p = c.Player;
			bool byEvent = c.Param.ContainsKey( "eventNo" );
			IEnumerable< PvpResult > kept = p.PvpResults.Where( r => byEvent ? r.EventNo == c.Int( "eventNo" ) : r.Date.Year == c.Int( "year" ) && r.Date.Month == c.Int( "month" ) );
			List< RankEntry > ranked = Ranked( p, kept, c.Int( "isFriend" ) != 0, Math.Min( 4, Math.Max( 1, c.Int( "rankType" ) ) ) - 1 );
			int myRank = ranked.FindIndex( e => e.Own == 1 ) + 1;
			int totalPage = ( ranked.Count + RANKING_PAGE - 1 ) / RANKING_PAGE;
			int myPage = myRank > 0 ? ( myRank - 1 ) / RANKING_PAGE + 1 : 0;
			int page = c.Int( "pageNo" ) > 0 ? c.Int( "pageNo" ) : Math.Max( 1, myPage );
			List< object > list = new List< object >();
			int rank = ( page - 1 ) * RANKING_PAGE;
			foreach( var e in ranked.Skip( rank ).Take( RANKING_PAGE ) )
			{
				rank++;
				Dictionary< string, object > team = new Dictionary< string, object >();
				for( int i = 0; i < 6; i++ )
				{
					team[ "item_no" + ( i + 1 ) ] = i < e.Team.Count ? ( object )e.Team[ i ].ItemNo : i < 5 ? ( object )string.Empty : -1;	// 6枠: 空きは ""、表示は5枠まで(6枠目は -1)
				}
				list.Add( new Dictionary< string, object > { { "rank", rank }, { "playerName", e.Name }, { "titleNo", e.TitleNo }, { "isOwn", e.Own }, { "point", e.Score[ 0 ] }, { "winCnt", e.Score[ 1 ] }, { "maxWinSerial", e.Score[ 2 ] }, { "maxDamage", e.Score[ 3 ] }, { "team", team } } );
			}
			return new Dictionary< string, object > { { "rank_list", list }, { "my_data", new Dictionary< string, object > { { "rank", myRank }, { "page", myPage } } }, { "total_page", totalPage } };
		}

		private class RankEntry
		{
			public string Name;
			public int TitleNo, Own;
			public int[] Score;		// ポイント、勝利数、最大連勝、最大ダメージ、対戦数
			public List< ServerCard > Team;
		}

		/// <summary>_kept の対戦の記録で対戦した人(_friendsOnly ならフレンドと自分)を Score[ _type ] の順に。同点なら相手が先。</summary>
		private static List< RankEntry > Ranked( Player _p, IEnumerable< PvpResult > _kept, bool _friendsOnly, int _type )
		{
			List< PvpResult > kept = _kept.OrderBy( r => r.Date ).ToList();
			Func< string, int[] > score = code => {
				List< PvpResult > mine = kept.Where( r => r.FriendCode == code ).ToList();
				int streak = 0, maxStreak = 0;
				mine.ForEach( r => { streak = r.Win == 1 ? streak + 1 : 0; maxStreak = Math.Max( maxStreak, streak ); } );
				return new[] { mine.Sum( r => r.Point ), mine.Count( r => r.Win == 1 ), maxStreak, mine.Select( r => r.Damage ).DefaultIfEmpty( 0 ).Max(), mine.Count };
			};
			List< RankEntry > entries = _p.Others.Where( o => !_friendsOnly || o.FriendStatus == 3 )
				.Select( o => new RankEntry { Name = o.Name, TitleNo = o.TitleNo, Score = score( o.FriendCode ), Own = 0, Team = o.Team } ).ToList();
			entries.Add( new RankEntry { Name = _p.Name, TitleNo = _p.TitleNo, Score = score( string.Empty ), Own = 1, Team = _p.Cards.Take( 3 ).ToList() } );
			return entries.Where( e => e.Score[ 4 ] > 0 ).OrderByDescending( e => e.Score[ _type ] ).ToList();
		}

		// ---- ストア(課金) ---------------------------------------------------------

		/// <summary>課金商品: 価格(円)、有償ジェム、無償ジェム。</summary>
		private static readonly List< Dictionary< string, object > > Products = new List< Dictionary< string, object > > {
			new Dictionary< string, object > { { "iab_product_id", "gem_010" }, { "iab_price", "120" }, { "name", "ジェム10個" }, { "amounts", 10 }, { "free_amounts", 0 } },
			new Dictionary< string, object > { { "iab_product_id", "gem_055" }, { "iab_price", "600" }, { "name", "ジェム55個" }, { "amounts", 50 }, { "free_amounts", 5 } },
			new Dictionary< string, object > { { "iab_product_id", "gem_120" }, { "iab_price", "1200" }, { "name", "ジェム120個" }, { "amounts", 100 }, { "free_amounts", 20 } },
		};

		private static int AgeGrade( Call c )
		{
			int age = c.Int( "age" );
			if( age < 1 || age > 3 )
			{
				throw new ApiError( BAD, "年齢区分が正しくありません。" );
			}
			return age;
		}

		/// <summary>
		/// 購入前の確認: result 2 年齢区分が未設定, 3 今月の上限(15歳未満 5000円, 15〜17歳 10000円)を超える, 1 購入できる(_nonce なら nonce を出す)。
		/// </summary>
		private static object IabFlow( Call c, bool _nonce )
		{
			Player p = c.Player;
			long limit = p.AgeGrade == 3 ? 5000 : p.AgeGrade == 2 ? 10000 : long.MaxValue;
			int result = p.AgeGrade == 0 ? 2 : p.MonthPaid + c.Long( "price" ) > limit ? 3 : 1;
			Dictionary< string, object > answer = new Dictionary< string, object > { { "result", result }, { "age", p.AgeGrade } };
			if( result == 1 && _nonce )
			{
				string nonce = Guid.NewGuid().ToString( "N" );
				p.Nonces.Add( nonce );
				answer[ "nonce" ] = nonce;
			}
			return answer;
		}

		/// <summary>
		/// レシート検証: 購入データが、このサーバーが出した未使用の nonce を持ち、送られた商品のものなら受け付け、ジェムを渡す。
		/// </summary>
		private static object AcceptSignature( Call c )
		{
			Player p = c.Player;
			Dictionary< string, object > data = Json.Parse( c.Str( "resultJson" ).Length > 0 ? c.Str( "resultJson" ) : c.Str( "receipt" ) ) as Dictionary< string, object >;
			Dictionary< string, object > product = Products.FirstOrDefault( x => Json.Str( x, "iab_product_id" ) == c.Str( "itemCode" ) );
			if( data == null || product == null || Json.Str( data, "productId" ) != c.Str( "itemCode" ) || !p.Nonces.Remove( Json.Str( data, "developerPayload" ) ) )
			{
				throw new ApiError( BAD, "購入を確認できませんでした。" );
			}
			p.PaidGem += Json.Long( product, "amounts" );
			p.FreeGem += Json.Long( product, "free_amounts" );
			p.MonthPaid += Json.Long( product, "iab_price" );
			return new Dictionary< string, object > { { "itemCode", c.Str( "itemCode" ) }, { "player", p.PlayerJson() } };
		}

		// ---- ショップ・地区ボーナス -------------------------------------------------

		private static object Buy( Call c )
		{
			Player p = c.Player;
			int shopNo = c.Int( "shopNo" );
			if( shopNo < 1 || shopNo > 4 )
			{
				throw new ApiError( BAD, "この商品はありません。" );
			}
			// 既に最大なら何もしない(ジェムも払わない)。費用はマスターのショップ表(チーム枠は今のチーム数の行)から。
			if( ( shopNo == 1 && p.Stamina >= p.StaminaMax ) || ( shopNo == 2 && p.BattlePnt >= p.BattleMax ) )
			{
				return new Dictionary< string, object > { { "player", p.PlayerJson() } };
			}
			Dictionary< string, object > row = shopNo == 4
				? p.Master.Rows( "shop_add_team" ).FirstOrDefault( r => Json.Long( r, "cond" ) == ( ( List< object > )p.Team[ "teams" ] ).Count )
				: p.Master.Rows( "shop_item_list" ).FirstOrDefault( r => Json.Long( r, "shop_item_no" ) == shopNo );
			if( row == null )
			{
				throw new ApiError( BAD, "これ以上増やせません。" );
			}
			p.PayGem( Json.Long( row, "cost" ) );
			switch( shopNo )
			{
			case 1: p.Stamina += p.StaminaMax; break;
			case 2: p.BattlePnt = p.BattleMax; break;
			case 3: p.CharaMax += 5; break;
			case 4:
				// チーム枠: 空きのチームを1つ足し、チームも返す(クライアントはチームの数で枠を数える)。
				List< object > teams = ( List< object > )p.Team[ "teams" ];
				teams.Add( new Dictionary< string, object > { { "teamNo", teams.Count + 1 }, { "name", "チーム" + ( teams.Count + 1 ) }, { "leaderSerial", 0L },
					{ "cards", Enumerable.Range( 1, 6 ).Select( i => ( object )new Dictionary< string, object > { { "cardSerial", 0L }, { "slotNo", i } } ).ToList() } } );
				p.TeamMax += 1;
				return new Dictionary< string, object > { { "player", p.PlayerJson() }, { "team", p.Team } };
			}
			return new Dictionary< string, object > { { "player", p.PlayerJson() } };
		}

		/// <summary>ジェムをゼニーに: 1ジェムあたりマスターのゼニー交換表(1行目)の charge。</summary>
		private static object BuyZeni( Call c )
		{
			int gem = c.Int( "gem" );
			if( gem <= 0 )
			{
				throw new ApiError( BAD, "ジェムの数が正しくありません。" );
			}
			Dictionary< string, object > row = c.Player.Master.Rows( "shop_exchange_zeni" ).FirstOrDefault( r => Json.Long( r, "no" ) == 1 );
			c.Player.PayGem( gem );
			c.Player.Zeni += gem * ( row != null ? Json.Long( row, "charge" ) : ZENI_PER_GEM );
			return new Dictionary< string, object > { { "player", c.Player.PlayerJson() } };
		}

		/// <summary>マップアイテムを拾う: その地区のまだ拾っていないアイテム(keyCode は m_mapevent_item_view の番号)の view_item_no を1つ、1回だけ。</summary>
		private static object GetMapItem( Call c )
		{
			Dictionary< string, object > row = c.Player.Master.Rows( "mapevent_item_view" ).FirstOrDefault( r => Json.Long( r, "event_item_view_no" ) == c.Long( "keyCode" ) && Json.Long( r, "appear_area_no" ) == c.Long( "areaNo" ) );
			if( row == null || !c.Player.PickedMapItems.Add( c.Int( "keyCode" ) ) )
			{
				throw new ApiError( NOT_FOUND, "アイテムが見つかりません。" );
			}
			int itemNo = ( int )Json.Long( row, "view_item_no" );
			bool full = itemNo < 2000000 && c.Player.Cards.Count >= c.Player.CharaMax;
			List< object > cards = full ? new List< object >() : c.Player.Give( itemNo, 1 );
			if( full )
			{
				c.Player.PickedMapItems.Remove( c.Int( "keyCode" ) );
			}
			else
			{
				c.Player.StepOn( 350, 400 );	// チュートリアル: プレゼント
			}
			return new Dictionary< string, object > { { "itemGet", !full }, { "emissionItemNo", itemNo }, { "emissionItemCnt", 1 }, { "card", cards },
				{ "player", c.Player.PlayerJson() }, { "items", c.Player.ItemsJson() }, { "eventItems", c.Player.EventItemsJson() } };
		}

		/// <summary>The notices (news.json beside this code) in their period, startDate to limitDate.</summary>
		private static object InfoList( Call c )
		{
			string text;
			using( System.IO.Stream stream = typeof( Handlers ).Assembly.GetManifestResourceStream( "news.json" ) )
			using( System.IO.StreamReader reader = new System.IO.StreamReader( stream ) )
			{
				text = reader.ReadToEnd();
			}
			DateTime now = Player.Now();
			return ( ( List< object > )Json.Parse( text ) ).Cast< Dictionary< string, object > >().Where( n => {
				DateTime start, end;
				return ( !DateTime.TryParse( Json.Str( n, "startDate" ), out start ) || start <= now ) && ( !DateTime.TryParse( Json.Str( n, "limitDate" ), out end ) || now <= end );
			} ).Cast< object >().ToList();
		}

		private static object SetAreaAbility( Call c )
		{
			int areaNo = c.Int( "areaNo" );
			List< object > unlock = c.Player.AreaAbilityUnlock.ContainsKey( areaNo ) ? c.Player.AreaAbilityUnlock[ areaNo ] : new List< object >();
			List< object > setting = c.List( "setting" );
			if( setting.Any( s => !unlock.Any( u => Convert.ToInt64( u ) == Convert.ToInt64( s ) ) ) )
			{
				throw new ApiError( BAD, "解放されていない地区ボーナスです。" );
			}
			// 付けられるのは地区の名声ポイントまで(1つごとに point を使う)。
			long points = setting.Sum( s => Json.Long( c.Player.Master.Rows( "area_ability" ).FirstOrDefault( r => Json.Long( r, "area_ability_no" ) == Convert.ToInt64( s ) ), "point" ) );
			if( points > c.Player.Fame( areaNo ) )
			{
				throw new ApiError( BAD, "名声ポイントが足りません。" );
			}
			c.Player.AreaAbilitySetting[ areaNo ] = setting.Select( s => ( object )Convert.ToInt64( s ) ).ToList();
			return new Dictionary< string, object > { { "areaAbility", c.Player.AreaAbilityJson() }, { "setting", c.Player.AreaAbilitySetting[ areaNo ] }, { "unlock", unlock } };
		}

		/// <summary>地区ボーナスの解放: マスターの解放素材とゼニーを払う。</summary>
		private static object UnlockAreaAbility( Call c )
		{
			Dictionary< string, object > row = c.Player.Master.Rows( "area_ability" ).FirstOrDefault( r => Json.Long( r, "area_ability_no" ) == c.Long( "areaAbilityNo" ) );
			if( row == null )
			{
				throw new ApiError( NOT_FOUND, "地区ボーナスが見つかりません。" );
			}
			int areaNo = ( int )Json.Long( row, "area_no" );
			if( !c.Player.AreaAbilityUnlock.ContainsKey( areaNo ) )
			{
				c.Player.AreaAbilityUnlock[ areaNo ] = new List< object >();
			}
			List< object > unlock = c.Player.AreaAbilityUnlock[ areaNo ];
			if( unlock.Any( u => Convert.ToInt64( u ) == c.Long( "areaAbilityNo" ) ) )
			{
				throw new ApiError( BAD, "既に解放されています。" );
			}
			for( int i = 1; i <= 3; i++ )
			{
				int itemNo = ( int )Json.Long( row, "unlock_item" + i + "_no" ), cnt = ( int )Json.Long( row, "unlock_item" + i + "_cnt" );
				if( itemNo > 0 && ( !c.Player.Items.ContainsKey( itemNo ) || c.Player.Items[ itemNo ] < cnt ) )
				{
					throw new ApiError( BAD, "素材が足りません。" );
				}
			}
			if( c.Player.Zeni < Json.Long( row, "unlock_zeni" ) )
			{
				throw new ApiError( BAD, "ゼニーが足りません。" );
			}
			for( int i = 1; i <= 3; i++ )
			{
				int itemNo = ( int )Json.Long( row, "unlock_item" + i + "_no" );
				if( itemNo > 0 )
				{
					c.Player.Items[ itemNo ] -= ( int )Json.Long( row, "unlock_item" + i + "_cnt" );
				}
			}
			c.Player.Zeni -= Json.Long( row, "unlock_zeni" );
			unlock.Add( c.Long( "areaAbilityNo" ) );
			return new Dictionary< string, object > {
				{ "areaAbility", c.Player.AreaAbilityJson() }, { "items", c.Player.ItemsJson() }, { "player", c.Player.PlayerJson() },
				{ "setting", c.Player.AreaAbilitySetting.ContainsKey( areaNo ) ? c.Player.AreaAbilitySetting[ areaNo ] : new List< object >() }, { "unlock", unlock },
			};
		}
	}
}
