// Stand-in for the game's server (not part of the game): the one in-memory player that the stand-in serves,
// seeded from the shipped master data (cards and items that the master lists), in the JSON shapes the client reads.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public class ServerCard
	{
		public long Serial;
		public int ItemNo, RareNo, Level = 1, Exp, IsLock, Attack, Hp, Recover, LbAttack, LbHp, LbRecover, SpecialAttackLevel = 1, Price;
		public int Style1No, Style1Lv = 1, Style1Exp, Style2No, Style2Lv = 1, Style2Exp;
		public string CreateDate;

		public Dictionary< string, object > ToJson()
		{
			return new Dictionary< string, object > {
				{ "cardSerial", Serial }, { "itemNo", ItemNo }, { "cardLevel", Level }, { "exp", Exp }, { "isLock", IsLock },
				{ "attack", Attack }, { "hp", Hp }, { "recover", Recover },
				{ "limitbreakAttack", LbAttack }, { "limitbreakHp", LbHp }, { "limitbreakRecover", LbRecover },
				{ "specialAttackLevel", SpecialAttackLevel }, { "createDate", CreateDate }, { "price", Price }, { "isNew", 0 },
				{ "style1", new Dictionary< string, object > { { "charaStyleNo", Style1No }, { "styleLevel", Style1Lv }, { "exp", Style1Exp } } },
				{ "style2", new Dictionary< string, object > { { "charaStyleNo", Style2No }, { "styleLevel", Style2Lv }, { "exp", Style2Exp } } },
			};
		}

		/// <summary>The form a battle reads (team members, PvP enemies).</summary>
		public Dictionary< string, object > ToBattleJson()
		{
			return new Dictionary< string, object > {
				{ "cardSerial", Serial }, { "itemNo", ItemNo }, { "cardLevel", Level }, { "attack", Attack + LbAttack }, { "hp", Hp + LbHp }, { "recover", Recover + LbRecover },
				{ "styleNo1", Style1No }, { "styleLevel1", Style1Lv }, { "styleNo2", Style2No }, { "styleLevel2", Style2Lv },
				{ "specialAttackLevel", SpecialAttackLevel }, { "dropPoint", 10 },
			};
		}
	}

	public class ServerGift
	{
		public int GiftNo, ItemNo, ItemCnt;
		public string Title, Body, CreateDate, PeriodEnd;

		public Dictionary< string, object > ToJson()
		{
			return new Dictionary< string, object > { { "giftNo", GiftNo }, { "itemNo", ItemNo }, { "itemCnt", ItemCnt }, { "title", Title }, { "body", Body }, { "createDate", CreateDate }, { "periodEnd", PeriodEnd } };
		}
	}

	public class ServerMission
	{
		public string Kind;		// normal / daily / event
		public int Type, TargetNo;	// 数える行動(Player.MISSION_*)と対象(0 なら何でも)
		public int MissionNo, Progress, CompValue, State;	// State 0 in progress, 1 completed, 2 received
		public string CompleteDate = string.Empty, ReceivedDate = string.Empty, DailyLimit = string.Empty;
		public int EmissionItemNo;

		public Dictionary< string, object > ToJson()
		{
			return new Dictionary< string, object > { { "missionNo", MissionNo }, { "progress", Progress }, { "state", State }, { "completeDate", CompleteDate }, { "receivedDate", ReceivedDate }, { "dailyLimit", DailyLimit },
				// 受取期限: 達成から30日
				{ "deadLine", CompleteDate.Length > 0 ? DateTime.Parse( CompleteDate ).AddDays( 30 ).ToString( "yyyy-MM-dd HH:mm:ss" ) : string.Empty } };
		}
	}

	/// <summary>One PvP battle as the stand-in keeps it (the rankings are computed from these): who fought (FriendCode empty for the player),
	/// the rival, when, in which event, won or not, the star points got and the damage dealt.</summary>
	public class PvpResult
	{
		public string FriendCode = string.Empty, RivalCode = string.Empty;
		public DateTime Date;
		public int EventNo, Win, Point, Damage;
	}

	/// <summary>Another player: a friend, a friend request, or a PvP rival.</summary>
	public class ServerOther
	{
		public string FriendCode, Name, Comment;
		public int Level, TitleNo, GradeNo, StarPt, FriendStatus, LocationNo;
		public List< ServerCard > Team = new List< ServerCard >();

		public Dictionary< string, object > ToHelperJson( string _now )
		{
			ServerCard leader = Team[ 0 ];
			return new Dictionary< string, object > {
				{ "friendCode", FriendCode }, { "playerName", Name }, { "comment", Comment }, { "level", Level }, { "gradeNo", GradeNo }, { "titleNo", TitleNo },
				{ "friendStatus", FriendStatus }, { "isHelper", 1 }, { "locationNo", LocationNo }, { "updateDate", _now }, { "endDate", string.Empty },
				{ "leaderCard", new Dictionary< string, object > {
					{ "cardSerial", leader.Serial }, { "itemNo", leader.ItemNo }, { "rareNo", leader.RareNo }, { "cardLevel", leader.Level }, { "status", 0 },
					{ "attack", leader.Attack }, { "hp", leader.Hp }, { "recover", leader.Recover },
					{ "limitbreakAttack", leader.LbAttack }, { "limitbreakHp", leader.LbHp }, { "limitbreakRecover", leader.LbRecover },
					{ "specialAttackLevel", leader.SpecialAttackLevel }, { "style1No", leader.Style1No }, { "style1Lv", leader.Style1Lv }, { "style2No", leader.Style2No }, { "style2Lv", leader.Style2Lv },
				} },
			};
		}
	}

	public class Player
	{
		public const int ZENI = 2000001;
		public const int GEM = 2000003;

		// ミッションが数える行動(mission_type)。target_no が 0 でなければその対象(クエスト番号)だけ数える。
		public const int MISSION_QUEST_CLEAR = 1;	// クエストをクリア
		public const int MISSION_MERGE = 2;			// 強化(合成)
		public const int MISSION_QUEST_PLAY = 3;	// クエストを遊ぶ(勝ち負けを問わず終える)
		public const int MISSION_EVOLUTION = 4;		// 進化
		public const int MISSION_GACHA = 5;			// ガチャを引く
		public const int MISSION_PVP = 6;			// 対人戦を遊ぶ
		public const int MISSION_FRIEND = 7;		// フレンドになる
		public const int MISSION_INVITE = 8;		// 招待コードを入力
		public const int MISSION_TAKEOVER = 9;		// 引き継ぎパスワードを設定
		public const int MISSION_EPISODE_CLEAR = 10;	// エピソード(target_no)のクエストをクリア

		public string UserloginId = string.Empty, Password = string.Empty, FriendCode = string.Empty, InheritPassword = string.Empty;
		public string Name = string.Empty, Comment = string.Empty;
		public string InvitedBy = string.Empty;		// 入力した招待コード(入力は1回だけ)
		public int Step, Level = 1, Exp, NeedExp = 100, Stamina = 30, StaminaMax = 30, BattlePnt = 5, BattleMax = 5;
		public int CharaMax = 10, TeamMax = 2, TitleNo, GradeNo = 1, StarPt, PushStatus = 1, InviteCnt;
		public long Zeni = 10000, FreeGem = 100, PaidGem;
		public DateTime RegistTime = Now();
		public List< ServerCard > Cards = new List< ServerCard >();
		public Dictionary< string, object > Team;		// { selectTeamNo, teams:[{teamNo, name, leaderSerial, cards:[{cardSerial, slotNo}]}] } as set
		public SortedDictionary< int, int > Items = new SortedDictionary< int, int >();
		public SortedDictionary< int, int > Quests = new SortedDictionary< int, int >();	// questNo -> complete flag
		public Dictionary< int, int[] > Challenges = new Dictionary< int, int[] >();	// questNo -> its four challenges' clear flags
		public List< ServerGift > Gifts = new List< ServerGift >();
		public List< ServerGift > ReceivedGifts = new List< ServerGift >();
		public List< ServerMission > Missions = new List< ServerMission >();
		public List< ServerOther > Others = new List< ServerOther >();
		public Dictionary< int, List< object > > AreaAbilitySetting = new Dictionary< int, List< object > >();
		public Dictionary< int, List< object > > AreaAbilityUnlock = new Dictionary< int, List< object > >();
		public Dictionary< int, int > GachaPlayCnt = new Dictionary< int, int >();
		public List< ServerCard > Temporary = new List< ServerCard >();	// 一時保管(ルーム): 所持数が一杯の時に受け取ったキャラ
		public HashSet< int > Seen = new HashSet< int >();	// 見たキャラ(対戦した相手のチーム): 持っていなければ図鑑に灰色で出る
		public Dictionary< int, int > FamePnt = new Dictionary< int, int >();	// 地区ごとの名声ポイント
		public HashSet< int > PickedMapItems = new HashSet< int >();		// 拾ったマップアイテム(event_item_view_no)
		public List< PvpResult > PvpResults = new List< PvpResult >();		// 対戦の記録(ランキングの元)
		public int BattleNo;
		public int QuestInPlay, PvpEventInPlay;		// 戦闘中のクエスト・対戦のイベント(0 はなし): 中断した戦闘の再開に使う
		public ServerOther PvpRival;				// 戦闘中の対戦の相手
		public List< Dictionary< string, object > > BattleDrops = new List< Dictionary< string, object > >();	// 戦闘中のクエストの敵が落とすもの
		public bool Banned;				// 利用停止中のアカウント(認証でアカウント停止を返す)
		public int AgeGrade;			// 課金の年齢区分: 0 未設定, 1 18歳以上, 2 15〜17歳, 3 15歳未満
		public long MonthPaid;			// 今月の課金額(円)
		public HashSet< string > Nonces = new HashSet< string >();	// 課金前に出した、まだ使われていないnonce

		private long nextSerial = 100000000000000001;
		private int nextGiftNo = 1;
		public readonly MasterData Master;

		public static DateTime Now() { return DateTime.Now; }
		public static string Date( DateTime _time ) { return _time.ToString( "yyyy-MM-dd HH:mm:ss" ); }

		public Player( MasterData _master )
		{
			this.Master = _master;
			List< Dictionary< string, object > > cards = _master.Rows( "card" ).Where( r => Json.Long( r, "item_no" ) > 0 && Json.Long( r, "item_no" ) < 2000000 ).ToList();
			List< Dictionary< string, object > > styles = _master.Rows( "chara_style" );
			int style1 = styles.Count > 0 ? ( int )Json.Long( styles[ 0 ], "chara_style_no" ) : 0;
			int style2 = styles.Count > 1 ? ( int )Json.Long( styles[ 1 ], "chara_style_no" ) : 0;

			// カード4枚、チーム2つ。
			for( int i = 0; i < 4 && cards.Count > 0; i++ )
			{
				this.Cards.Add( this.NewCard( ( int )Json.Long( cards[ i % cards.Count ], "item_no" ), style1, style2 ) );
			}
			// チームは6枠(slotNo 1〜6、空き枠は cardSerial 0)。クエストでは1〜5枠がメンバー、6枠目はヘルパーの席(TeamSelect)なので、
			// リーダーもメンバーの枠に置く。チュートリアルの1戦目は4・5枠(位置3と4)の2人で戦う。
			Func< long[], List< object > > slots = serials => serials.Select( ( serial, i ) => ( object )new Dictionary< string, object > { { "cardSerial", serial }, { "slotNo", i + 1 } } ).ToList();
			Func< int, long > serialAt = i => i < this.Cards.Count ? this.Cards[ i ].Serial : 0;
			List< object > team1 = slots( new long[] { serialAt( 2 ), 0, 0, serialAt( 1 ), serialAt( 0 ), 0 } );
			List< object > team2 = slots( new long[] { 0, 0, 0, 0, serialAt( 3 ), 0 } );
			this.Team = new Dictionary< string, object > {
				{ "selectTeamNo", 1 },
				{ "teams", new List< object > {
					new Dictionary< string, object > { { "teamNo", 1 }, { "name", "チーム1" }, { "leaderSerial", this.Cards.Count > 0 ? this.Cards[ 0 ].Serial : 0 }, { "cards", team1 } },
					new Dictionary< string, object > { { "teamNo", 2 }, { "name", "チーム2" }, { "leaderSerial", this.Cards.Count > 3 ? this.Cards[ 3 ].Serial : 0 }, { "cards", team2 } },
				} },
			};

			// アイテム(ゼニーとジェム以外)を少し。
			foreach( Dictionary< string, object > item in _master.Rows( "item" ).Where( r => Json.Long( r, "item_no" ) >= 2000000 && Json.Long( r, "item_no" ) != ZENI && Json.Long( r, "item_no" ) != GEM ).Take( 3 ) )
			{
				this.Items[ ( int )Json.Long( item, "item_no" ) ] = 5;
			}

			// 最初のクエストを解放。
			List< Dictionary< string, object > > quests = _master.Rows( "quest" ).OrderBy( r => Json.Long( r, "quest_no" ) ).ToList();
			if( quests.Count > 0 )
			{
				this.Quests[ ( int )Json.Long( quests[ 0 ], "quest_no" ) ] = 0;
			}

			// プレゼント: ジェムとカード(進化表にある最後のキャラ、無ければ最後のキャラ)。
			this.AddGift( GEM, 10, "ログインボーナス", "ジェムをプレゼント！" );
			if( cards.Count > 0 )
			{
				Dictionary< string, object > gift = cards.LastOrDefault( r => _master.Rows( "evolution" ).Any( e => Json.Long( e, "item_no" ) == Json.Long( r, "item_no" ) ) ) ?? cards[ cards.Count - 1 ];
				this.AddGift( ( int )Json.Long( gift, "item_no" ), 1, "キャラプレゼント", "キャラをプレゼント！" );
			}

			// ミッション: マスターの全件(期間外のイベントは除く)、進捗0から。
			foreach( string kind in new[] { "normal", "daily", "event" } )
			{
				foreach( Dictionary< string, object > row in _master.Rows( "mission_" + kind ).Where( r => kind != "event" || inPeriod( r, "begin_date", "end_date" ) ) )
				{
					ServerMission mission = new ServerMission { Kind = kind, MissionNo = ( int )Json.Long( row, "mission_no" ), CompValue = ( int )Json.Long( row, "comp_value" ), EmissionItemNo = ( int )Json.Long( row, "emission_item_no" ) };
					if( kind == "daily" )
					{
						mission.DailyLimit = Date( Now().Date.AddDays( 1 ).AddSeconds( -1 ) );
					}
					mission.Type = ( int )Json.Long( row, "mission_type" );
					mission.TargetNo = ( int )Json.Long( row, "target_no" );
					this.Missions.Add( mission );
				}
			}

			// フレンド2人、申請1人、対戦相手3人。
			string[] names = { "たけし", "ひろし", "まさお", "ゆうき", "さとる", "けんじ" };
			for( int i = 0; i < names.Length && cards.Count > 0; i++ )
			{
				ServerOther other = new ServerOther { FriendCode = ( 11111110 + i ).ToString(), Name = names[ i ], Comment = "よろしく！", Level = 10 + i * 5, TitleNo = 0, GradeNo = 1 + i % 3, StarPt = i * 10 };
				other.FriendStatus = i < 2 ? 3 : i == 2 ? 2 : 0;
				// 居場所は地図に建物(点)のある拠点(location_type 1)だけから。
				List< Dictionary< string, object > > locations = _master.Rows( "location" ).Where( r => Json.Long( r, "location_type" ) == 1 ).ToList();
				other.LocationNo = locations.Count > 0 ? ( int )Json.Long( locations[ i % locations.Count ], "location_no" ) : 0;
				// 今月と先月の対戦の記録(勝ち負けと与ダメージは人ごとに違う)。
				for( int month = 0; month < 2; month++ )
				{
					for( int b = 0; b < 1 + ( i * 2 + month * 3 ) % 5; b++ )
					{
						int win = ( i + b * 2 + month ) % 4 == 0 ? 0 : 1;
						this.PvpResults.Add( new PvpResult { FriendCode = other.FriendCode, Date = new DateTime( Now().Year, Now().Month, 1 ).AddMonths( -month ).AddHours( 1 + b ), EventNo = 1, Win = win, Point = win * 3, Damage = 1000 * ( 1 + ( i * 7 + b * 3 + month * 5 ) % 9 ) } );
					}
				}
				for( int c = 0; c < 3; c++ )
				{
					ServerCard card = this.NewCard( ( int )Json.Long( cards[ ( i + c ) % cards.Count ], "item_no" ), style1, style2 );
					card.Level = 5 + i;
					other.Team.Add( card );
				}
				this.Others.Add( other );
			}
		}

		private bool inPeriod( Dictionary< string, object > _row, string _start, string _end )
		{
			DateTime start, end;
			return ( !DateTime.TryParse( Json.Str( _row, _start ), out start ) || start <= Now() ) && ( !DateTime.TryParse( Json.Str( _row, _end ), out end ) || Now() <= end );
		}

		/// <summary>The style a style_select_no of an emission row gives: its first m_style_weight row by weight that is not _other (0 if none).</summary>
		private int selectStyle( long _styleSelectNo, int _other )
		{
			List< Dictionary< string, object > > rows = this.Master.Rows( "style_weight" ).Where( r => Json.Long( r, "style_select_no" ) == _styleSelectNo && Json.Long( r, "chara_style_no" ) != _other ).OrderByDescending( r => Json.Long( r, "weight" ) ).ToList();
			return rows.Count > 0 ? ( int )Json.Long( rows[ 0 ], "chara_style_no" ) : 0;
		}

		/// <summary>A new card as an emission row gives it: the card of item_no, with the two different styles its style_select_no1/2 choose.</summary>
		public ServerCard NewCard( Dictionary< string, object > _emission )
		{
			int style1 = this.selectStyle( Json.Long( _emission, "style_select_no1" ), 0 );
			ServerCard card = this.NewCard( ( int )Json.Long( _emission, "item_no" ), style1, this.selectStyle( Json.Long( _emission, "style_select_no2" ), style1 ) );
			// card_level: 出すときのレベル(経験値はそのレベルまでの累計、能力は成長表のそのレベルの growth_rate)。
			Dictionary< string, object > row = this.Master.Rows( "card" ).FirstOrDefault( r => Json.Long( r, "item_no" ) == card.ItemNo ) ?? new Dictionary< string, object >();
			List< Dictionary< string, object > > growth = this.Master.Rows( "card_growth" ).Where( r => Json.Long( r, "rare_no" ) == Json.Long( row, "rare_no" ) && Json.Long( r, "growth_no" ) == Json.Long( row, "growth_no" ) ).ToList();
			card.Level = Math.Max( 1, ( int )Json.Long( _emission, "card_level" ) );
			card.Exp = ( int )growth.Where( r => Json.Long( r, "card_level" ) < card.Level ).Sum( r => Json.Long( r, "level_exp" ) );
			Dictionary< string, object > rate = growth.FirstOrDefault( r => Json.Long( r, "card_level" ) == card.Level );
			Func< string, int > grow = name => ( int )( Json.Long( row, name + "_min" ) + ( Json.Long( row, name + "_max" ) - Json.Long( row, name + "_min" ) ) * ( rate != null ? Convert.ToDouble( rate[ "growth_rate" ] ) : 0.0 ) );
			card.Attack = grow( "attack" );
			card.Hp = grow( "hp" );
			card.Recover = grow( "recover" );
			return card;
		}

		/// <summary>The emission row of a card (the one whose item_no is the card), or null.</summary>
		public Dictionary< string, object > CardEmission( int _itemNo )
		{
			return this.Master.Rows( "emission_item" ).FirstOrDefault( r => Json.Long( r, "item_no" ) == _itemNo && Json.Long( r, "card_level" ) > 0 );
		}

		public ServerCard NewCard( int _itemNo, int _style1, int _style2 )
		{
			Dictionary< string, object > row = this.Master.Rows( "card" ).FirstOrDefault( r => Json.Long( r, "item_no" ) == _itemNo ) ?? new Dictionary< string, object >();
			return new ServerCard {
				Serial = this.nextSerial++, ItemNo = _itemNo, RareNo = ( int )Json.Long( row, "rare_no" ), CreateDate = Date( Now() ),
				Attack = ( int )Json.Long( row, "attack_min" ), Hp = ( int )Json.Long( row, "hp_min" ), Recover = ( int )Json.Long( row, "recover_min" ),
				Price = Math.Max( 100, ( int )Json.Long( row, "base_price" ) ), Style1No = _style1, Style2No = _style2,
			};
		}

		public void AddGift( int _itemNo, int _itemCnt, string _title, string _body )
		{
			this.Gifts.Add( new ServerGift { GiftNo = this.nextGiftNo++, ItemNo = _itemNo, ItemCnt = _itemCnt, Title = _title, Body = _body, CreateDate = Date( Now() ), PeriodEnd = Date( Now().AddDays( 30 ) ) } );
		}

		public ServerCard FindCard( long _serial )
		{
			return this.Cards.FirstOrDefault( c => c.Serial == _serial );
		}

		public ServerOther FindOther( string _friendCode )
		{
			return this.Others.FirstOrDefault( o => o.FriendCode == _friendCode );
		}

		public List< long > TeamSerials()
		{
			List< long > serials = new List< long >();
			foreach( Dictionary< string, object > team in ( List< object > )this.Team[ "teams" ] )
			{
				foreach( Dictionary< string, object > card in ( List< object > )team[ "cards" ] )
				{
					serials.Add( Json.Long( card, "cardSerial" ) );
				}
			}
			return serials;
		}

		/// <summary>Adds what an item number stands for: a card below 2000000 (with the styles of its emission row; to the temporary box
		/// when the main box is full, listed in _temp, unless _overMax: a battle's drops go in beyond the max, and the next quest start
		/// shows the full box), zeni, gems, or an item. The new cards put in the main box are returned.</summary>
		public List< object > Give( int _itemNo, int _count, List< object > _temp = null, bool _overMax = false )
		{
			List< object > cards = new List< object >();
			if( _itemNo < 2000000 )
			{
				Dictionary< string, object > emission = this.CardEmission( _itemNo );
				for( int i = 0; i < _count; i++ )
				{
					ServerCard card = emission != null ? this.NewCard( emission ) : this.NewCard( _itemNo, 0, 0 );
					if( !_overMax && this.Cards.Count >= this.CharaMax )
					{
						this.Temporary.Add( card );
						if( _temp != null )
						{
							_temp.Add( card.ToJson() );
						}
						continue;
					}
					this.Cards.Add( card );
					cards.Add( card.ToJson() );
				}
			}
			else if( _itemNo == ZENI )
			{
				this.Zeni += _count;
			}
			else if( _itemNo == GEM )
			{
				this.FreeGem += _count;
			}
			else
			{
				this.Items[ _itemNo ] = ( this.Items.ContainsKey( _itemNo ) ? this.Items[ _itemNo ] : 0 ) + _count;
			}
			return cards;
		}

		/// <summary>Gives _count of what an m_emission_item row stands for (Give); nothing when there is no such row.</summary>
		public List< object > GiveEmission( long _emissionItemNo, int _count )
		{
			Dictionary< string, object > emission = this.Master.Rows( "emission_item" ).FirstOrDefault( r => Json.Long( r, "emission_item_no" ) == _emissionItemNo );
			return emission != null ? this.Give( ( int )Json.Long( emission, "item_no" ), _count ) : new List< object >();
		}

		/// <summary>Pays gems, free ones first.</summary>
		public void PayGem( long _gem )
		{
			if( this.FreeGem + this.PaidGem < _gem )
			{
				throw new ApiError( Server.STATUS_BAD_REQUEST, "ジェムが足りません。" );
			}
			long free = Math.Min( this.FreeGem, _gem );
			this.FreeGem -= free;
			this.PaidGem -= _gem - free;
		}

		public Dictionary< string, object > PlayerJson()
		{
			return new Dictionary< string, object > {
				{ "playerName", Name }, { "comment", Comment }, { "stamina", Stamina }, { "staminaMax", StaminaMax },
				// 回復までの秒数(スタミナ1につき180秒、バトルポイント1につき3600秒。最大なら0)
				{ "remainSecStamina", Stamina < StaminaMax ? 180 : 0 }, { "remainSecStaminaMax", Math.Max( 0, StaminaMax - Stamina ) * 180 },
				{ "remainSecBattle", BattlePnt < BattleMax ? 3600 : 0 }, { "remainSecBattleMax", Math.Max( 0, BattleMax - BattlePnt ) * 3600 },
				{ "level", Level }, { "exp", Exp }, { "needExp", NeedExp }, { "expTotal", Exp }, { "zeni", Zeni },
				{ "charaMax", CharaMax }, { "teamMax", TeamMax }, { "step", Step }, { "battlePnt", BattlePnt }, { "battleMax", BattleMax },
				{ "totalGem", FreeGem + PaidGem }, { "paidGem", PaidGem }, { "freeGem", FreeGem }, { "starPt", StarPt }, { "gradeNo", GradeNo },
				// チーム枠の上限は5: m_shop_add_team の行はチーム数2～4の分(5でクライアントが断る)。
				{ "charaSysLimit", 500 }, { "teamSysLimit", 5 }, { "leaderSerial", Json.Long( ( Dictionary< string, object > )( ( List< object > )Team[ "teams" ] )[ 0 ], "leaderSerial" ) },
				{ "titleNo", TitleNo }, { "registTime", Date( RegistTime ) },
			};
		}

		public List< object > ItemsJson()
		{
			return this.Items.Select( p => ( object )new Dictionary< string, object > { { "itemNo", p.Key }, { "itemCnt", p.Value } } ).ToList();
		}

		public Dictionary< string, object > MissionsJson()
		{
			Dictionary< string, object > json = new Dictionary< string, object >();
			foreach( string kind in new[] { "normal", "daily", "event" } )
			{
				json[ kind ] = this.Missions.Where( m => m.Kind == kind ).Select( m => ( object )m.ToJson() ).ToList();
			}
			return json;
		}

		public List< object > HelpersJson()
		{
			string now = Date( Now() );
			return this.Others.Select( o => ( object )o.ToHelperJson( now ) ).ToList();
		}

		/// <summary>
		/// The tutorial's steps that the server moves on (the client sends setStep only for 100, 700 and 1000): pairs of the step the
		/// player is at when doing the action and the step it leads to; the first pair matching the current step applies.
		/// </summary>
		public void StepOn( params int[] _pairs )
		{
			for( int i = 0; i + 1 < _pairs.Length; i += 2 )
			{
				if( this.Step == _pairs[ i ] )
				{
					this.Step = _pairs[ i + 1 ];
					return;
				}
			}
		}

		/// <summary>Counts one action (MISSION_*) on the missions in progress that count it; a mission whose count reaches its comp_value is completed.</summary>
		public void CountMission( int _type, int _target = 0, int _count = 1 )
		{
			foreach( ServerMission mission in this.Missions.Where( m => m.State == 0 && m.Type == _type && ( m.TargetNo == 0 || m.TargetNo == _target ) ) )
			{
				mission.Progress = Math.Min( mission.CompValue, mission.Progress + _count );
				if( mission.Progress >= mission.CompValue )
				{
					mission.State = 1;
					mission.CompleteDate = Date( Now() );
				}
			}
		}

		/// <summary>The area a quest is played in (its first m_quest_location's location), 0 if none.</summary>
		public int QuestArea( int _questNo )
		{
			Dictionary< string, object > questLocation = this.Master.Rows( "quest_location" ).FirstOrDefault( r => Json.Long( r, "quest_no" ) == _questNo );
			Dictionary< string, object > location = questLocation == null ? null : this.Master.Rows( "location" ).FirstOrDefault( r => Json.Long( r, "location_no" ) == Json.Long( questLocation, "location_no" ) );
			return ( int )Json.Long( location, "area_no" );
		}

		/// <summary>名声ポイント: クエストをクリアすると、その地区に fame_pt(初クリアは fame_pt_first も)。</summary>
		public void AddFame( int _questNo, bool _firstClear )
		{
			Dictionary< string, object > quest = this.Master.Rows( "quest" ).FirstOrDefault( r => Json.Long( r, "quest_no" ) == _questNo );
			int areaNo = this.QuestArea( _questNo );
			if( quest == null || areaNo <= 0 )
			{
				return;
			}
			this.FamePnt[ areaNo ] = this.Fame( areaNo ) + ( int )Json.Long( quest, "fame_pt" ) + ( _firstClear ? ( int )Json.Long( quest, "fame_pt_first" ) : 0 );
		}

		public int Fame( int _areaNo )
		{
			return this.FamePnt.ContainsKey( _areaNo ) ? this.FamePnt[ _areaNo ] : 0;
		}

		/// <summary>Each area's fame points and the title they reach (the m_title row of the area with the highest fame_pt not above them).</summary>
		public List< object > AreaJson()
		{
			return this.Master.Rows( "area" ).Select( area => {
				int areaNo = ( int )Json.Long( area, "area_no" ), fame = this.Fame( areaNo );
				Dictionary< string, object > title = this.Master.Rows( "title" ).Where( t => Json.Long( t, "area_no" ) == areaNo && Json.Long( t, "fame_pt" ) <= fame ).OrderByDescending( t => Json.Long( t, "fame_pt" ) ).FirstOrDefault();
				return ( object )new Dictionary< string, object > { { "areaNo", areaNo }, { "famePnt", fame }, { "titleNo", Json.Long( title, "title_no" ) } };
			} ).ToList();
		}

		/// <summary>Whether a map event row is on now for this player: its dates, the area's fame points within start/end_fame_point,
		/// clear_quest_no cleared and nonclear_quest_no not cleared (0: no condition).</summary>
		private bool eventOn( Dictionary< string, object > _row )
		{
			int fame = this.Fame( ( int )Json.Long( _row, "appear_area_no" ) );
			int clear = ( int )Json.Long( _row, "clear_quest_no" ), nonclear = ( int )Json.Long( _row, "nonclear_quest_no" );
			return this.inPeriod( _row, "start_date", "end_date" )
				&& fame >= Json.Long( _row, "start_fame_point" ) && ( Json.Long( _row, "end_fame_point" ) <= 0 || fame <= Json.Long( _row, "end_fame_point" ) )
				&& ( clear <= 0 || ( this.Quests.ContainsKey( clear ) && this.Quests[ clear ] == 1 ) )
				&& ( nonclear <= 0 || !this.Quests.ContainsKey( nonclear ) || this.Quests[ nonclear ] == 0 );
		}

		private static Dictionary< string, object > eventChara( string _kind, long _no, long _areaNo, DateTime _start, DateTime _end )
		{
			return new Dictionary< string, object > { { "uniqueKey", _kind + "-" + _no }, { "keyCode", _no }, { "areaNo", _areaNo }, { "viewNo", _no }, { "startDate", Date( _start ) }, { "endDate", Date( _end ) } };
		}

		/// <summary>The map items not picked up yet (keyCode: the m_mapevent_item_view number), shown from now for a day.</summary>
		public List< object > EventItemsJson()
		{
			return this.Master.Rows( "mapevent_item_view" ).Where( r => !this.PickedMapItems.Contains( ( int )Json.Long( r, "event_item_view_no" ) ) )
				.Select( r => ( object )eventChara( "item", Json.Long( r, "event_item_view_no" ), Json.Long( r, "appear_area_no" ), Now().AddMinutes( -1 ), Now().AddDays( 1 ) ) ).ToList();
		}

		/// <summary>The map battles that are on for this player, in their dates.</summary>
		public List< object > EventBattlesJson()
		{
			return this.Master.Rows( "mapevent_battle" ).Where( this.eventOn ).Select( r => {
				DateTime start, end;
				DateTime.TryParse( Json.Str( r, "start_date" ), out start );
				if( !DateTime.TryParse( Json.Str( r, "end_date" ), out end ) ) { end = Now().AddDays( 1 ); }
				return ( object )eventChara( "battle", Json.Long( r, "event_battle_no" ), Json.Long( r, "appear_area_no" ), start, end );
			} ).ToList();
		}

		/// <summary>The specials (event quests) in their dates.</summary>
		public List< object > SpQuestsJson()
		{
			return this.Master.Rows( "special" ).Where( r => this.inPeriod( r, "start_date", "end_date" ) ).Select( r => ( object )new Dictionary< string, object > { { "specialNo", Json.Long( r, "special_no" ) } } ).ToList();
		}

		/// <summary>Everything getUserData answers.</summary>
		public Dictionary< string, object > UserDataJson()
		{
			return new Dictionary< string, object > {
				{ "player", PlayerJson() },
				{ "cards", this.Cards.Select( c => ( object )c.ToJson() ).ToList() },
				{ "team", this.Team },
				{ "items", ItemsJson() },
				{ "quests", QuestsJson() },
				{ "spQuests", SpQuestsJson() },
				{ "areaAbility", AreaAbilityJson() },
				{ "area", AreaJson() },
				{ "gacha", this.GachaPlayCnt.Select( g => ( object )new Dictionary< string, object > { { "gachaDoNo", g.Key }, { "gachaPlayCnt", g.Value } } ).ToList() },
				{ "helpers", HelpersJson() },
				{ "missions", MissionsJson() },
				{ "giftNum", this.Gifts.Count },
				{ "pvpInfo", new Dictionary< string, object > { { "eventNo", this.PvpEventInPlay }, { "battleNo", this.PvpEventInPlay > 0 ? this.BattleNo : 0 } } },
				{ "eventItems", EventItemsJson() },
				{ "eventBattles", EventBattlesJson() },
			};
		}

		public List< object > QuestsJson()
		{
			return this.Quests.Select( q => {
				Dictionary< string, object > json = new Dictionary< string, object > { { "questNo", q.Key }, { "completeFlag", q.Value }, { "unlockFlag", 1 }, { "startFlag", q.Key == this.QuestInPlay ? 1 : 0 } };
				for( int i = 0; i < 4; i++ )
				{
					json[ "challenge" + ( i + 1 ) + "ClearFlag" ] = this.Challenges.ContainsKey( q.Key ) ? this.Challenges[ q.Key ][ i ] : 0;
				}
				return ( object )json;
			} ).ToList();
		}

		/// <summary>A quest's four challenges after its battle, as the results show them: 1 cleared before, 2 cleared now, 0 not. A won
		/// battle clears a challenge whose m_quest_challenge condition it meets (condition_type 1: the clear itself; 2: a member of force
		/// condition_value among the battle's stats cardNo). The cleared ones are kept.</summary>
		public int[] ClearChallenges( int _questNo, bool _won, Dictionary< string, object > _stats )
		{
			Dictionary< string, object > quest = this.Master.Rows( "quest" ).FirstOrDefault( r => Json.Long( r, "quest_no" ) == _questNo );
			List< object > cardNos = ( _stats != null && _stats.ContainsKey( "cardNo" ) ? _stats[ "cardNo" ] as List< object > : null ) ?? new List< object >();
			int[] cleared = this.Challenges.ContainsKey( _questNo ) ? this.Challenges[ _questNo ] : ( this.Challenges[ _questNo ] = new int[ 4 ] );
			int[] states = new int[ 4 ];
			for( int i = 0; i < 4; i++ )
			{
				Dictionary< string, object > challenge = this.Challenge( quest, i );
				long type = Json.Long( challenge, "condition_type" ), value = Json.Long( challenge, "condition_value" );
				bool met = _won && challenge != null && ( type == 1 || ( type == 2 && cardNos.Any( n => Json.Long( this.Master.Rows( "card" ).FirstOrDefault( r => Json.Long( r, "item_no" ) == Convert.ToInt64( n ) ), "force_no" ) == value ) ) );
				states[ i ] = cleared[ i ] > 0 ? 1 : met ? 2 : 0;
				cleared[ i ] = states[ i ] > 0 ? 1 : 0;
			}
			return states;
		}

		/// <summary>The m_quest_challenge row of a quest row's challenge _index (0-3), null if none.</summary>
		public Dictionary< string, object > Challenge( Dictionary< string, object > _quest, int _index )
		{
			return this.Master.Rows( "quest_challenge" ).FirstOrDefault( r => Json.Long( r, "challenge_no" ) == Json.Long( _quest, "challenge" + ( _index + 1 ) + "_no" ) );
		}

		public List< object > AreaAbilityJson()
		{
			return this.AreaAbilitySetting.Keys.Union( this.AreaAbilityUnlock.Keys ).Select( areaNo => ( object )new Dictionary< string, object > {
				{ "areaNo", areaNo },
				{ "setting", this.AreaAbilitySetting.ContainsKey( areaNo ) ? this.AreaAbilitySetting[ areaNo ] : new List< object >() },
				{ "unlock", this.AreaAbilityUnlock.ContainsKey( areaNo ) ? this.AreaAbilityUnlock[ areaNo ] : new List< object >() },
			} ).ToList();
		}
	}
}
