using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PRIROVEL.Engine;
using System;
using MiniJSON;
using PRIROVEL.Utility;
/// <summary>
/// カードキャッシュ.
/// </summary>
public class CardCache : MonoBehaviour {
    /// <summary>
    /// The part cache active class.
    /// </summary>
    private static CardClass oldCardClass;
    
    //..Private var..
    private static List<CardClass> mainClass = new List<CardClass>();
    /// <summary>
    /// The working list that every query, sort and update reads; it is one of the main or room
    /// lists depending on the mode.
    /// </summary>
    private static List<CardClass> cardClass = new List<CardClass>();
    private static List<CardClass> roomClass = new List<CardClass>();
    private static int baseStyleExp = 100;
	/// <summary>
	/// Current mode: CacheRoom, CacheNormal or CacheMain. The stored NEW flags are written only in
	/// CacheNormal.
	/// </summary>
	private static int accessCache = 0;
    private static int CacheRoom = -1;
    private static int CacheNormal = 0;
    private static int CacheMain = 1;
    private static long targetSerial = 0;
    private static long newSerial = 0;

    /// <summary>
    /// Switches the working list back to the main set; coming from room mode the working reference
    /// is replaced by the saved main list.
    /// </summary>
    public static void mainUse()
    {
        if (accessCache == CacheRoom)
        {
            cardClass = mainClass;
        }
        accessCache = CacheNormal;
    }
    /// <summary>
    /// Entering a room from normal mode stores the working list as the main set and makes the room
    /// set the working list; calling it again while already in room mode changes no lists.
    /// </summary>
    public static void roomUse()
    {
        if (accessCache == CacheNormal)
        {
            mainClass = cardClass;
            cardClass = roomClass;
        }
        accessCache = CacheRoom;
    }

    /// <summary>
    /// Leaving a room keeps the room list for the next session and always restores the main list as
    /// the working list.
    /// </summary>
    public static void roomEnd()
    {
        if ( accessCache == CacheRoom )
        {
            roomClass=cardClass;
        }
        accessCache = CacheNormal;
        cardClass = mainClass;
    }
    /// <summary>
    /// シリアルを設定.
    /// </summary>
    /// <returns>The target serial.</returns>
    public static void SetTargetSerial( long serial ) {
        targetSerial = serial;
    }
    
    /// <summary>
    /// シリアルを返す.
    /// </summary>
    /// <returns>The target serial.</returns>
    public static long GetTargetSerial() {
        return targetSerial;
    }

    /// <summary>
    /// シリアルを設定.
    /// </summary>
    /// <returns>The target serial.</returns>
    public static void SetNewSerial( long serial ) {
        newSerial = serial;
    }

    /// <summary>
    /// シリアルを返す.
    /// </summary>
    /// <returns>The target serial.</returns>
    public static long GetNewSerial() {
        return newSerial;
    }

    /// <summary>
    /// デバッグ.
    /// </summary>
    public static void DebugStart(){
		// Builds 50 sample cards with serials counting up from one base, puts them in the working
		// list in place of its contents, sorts them and sets the money value.
		string text = "[";
		for(int i = 0,nMax = 50; i < nMax; i++){
			text += "" +
				"{" +
				"\"cardSerial\":\"" + (116000000000000000+i) + "\"," +        //カードシリアル
				"\"itemNo\":\"" + (i%25+1) + "\","           +       //アイテムNO
				"\"cardLevel\":\"" + (i%25+1) + "\","                   +   //カードレベル
				"\"exp\":\"" + (50 + (i%25) * 300) + "\","          +     //経験値
				"\"isLock\":\"0\","                 +                       //お気に入り.(今は使っていません)
				"\"attack\":" + (2000 + (i%10) * 50)  + ","                       +     //攻撃力
				"\"hp\":" + (2000 - i)  + ","                           +     //HP
				"\"recover\":" + (500 - i*2) + ","                         +     //体力回復
				"\"limitbreakHp\":\"500\"," +                                                  //リミットブレイク（ＨＰ）
				"\"limitbreakAttack\":\"400\"," +                                                  //リミットブレイク（攻撃力）
				"\"limitbreakRecover\":\"100\"," +                                                  //リミットブレイク（体力回復）
				"\"specialAttackLevel\":\"" + (i)        +       "\"," +                                                 //必殺技のレベル
				"\"createDate\":\"2015-03-27 10:00:" + (10+i) +       "\"," +                                                    //作成日
				"\"price\":" +  (600+i%20*100) + "," +           //カードの売却価格
				"\"isNew\":0," +					//NewMAKR
				"\"style1\":					" +
				"{										" +
				"	\"charaStyleNo\":\"" + 1  +     "\"," +         //チャラクター戦型No
				"	\"styleLevel\":\"" + 1    +     "\"," +         //戦型レベル
				"	\"exp\":\"" + 0           +     "\""  +         //戦型経験値
				"}										" +
				",										" +
				"\"style2\":					" +
				"{										" +
				"	\"charaStyleNo\":\"" + 3  +     "\"," +         //チャラクター戦型No
				"	\"styleLevel\":\"" + 1    +     "\"," +         //戦型レベル
				"	\"exp\":\"" + 0           +     "\""  +         //戦型経験値
				"}										" +
				"},";
		}
		text += "]";

        // The working list is emptied before the sample data is added, so this replaces whichever
        // set is active.
        Clear();
		Add( text );
		Sort( "cardlevel" );

		Hashtable param = new Hashtable();
		param.Add( "zeni" , "999999" );
		PlayerParameterCache.Set( param );
	}


    /// <summary>
    /// Gets the detail.
    /// </summary>
    /// <returns>The detail.</returns>
    /// <param name="id">Identifier.</param>
    private static CardDetail getCardDetail( int id ) {
        CardDetail ret = null;
        Master masterInstance = Master.Instance;
        if ( masterInstance == null ) {
            Debug.LogError( "Master is not found." );
        }
        else {
            // Returns null when the id is unknown; callers in Add and UpdateCard read Detail
            // without a null check.
            ret = masterInstance.FindEntity<CardEntity>().Find( id );
            if(ret == null) {
                Debug.LogError("Detail error. Please check id : " + id.ToString());
            }
        }
        return ret;
    }

    /// <summary>
    /// Gets the name of the special attack detail.
    /// </summary>
    /// <returns>The special attack detail name.</returns>
    /// <param name="id">Identifier.</param>
    private static string getSpecialAttackDetailName( int id ) {
        SpecialAttackDetail detail = null;
        Master masterInstance = Master.Instance;
        string ret = string.Empty;
        if ( masterInstance == null ) {
            Debug.LogError( "Master is not found." );
        }
        else {
            detail = masterInstance.FindEntity<SpecialAttackEntity>().Find( id );
            if(detail == null) {
                Debug.LogError("Detail error. Please check id : " + id.ToString());
            }
            else {
                ret = detail.Name;
            }
        }
        return ret;
    }

    /// <summary>
    /// Gets the name of the style detail.
    /// </summary>
    /// <returns>The style detail name.</returns>
    /// <param name="id">Identifier.</param>
    private static string getStyleDetailName( int id ) {
        // Style number 0 means no style is set and returns an empty name without a master lookup.
        if(id == 0) {
            return string.Empty;
        }
        CharaStyleDetail detail = null;
        Master masterInstance = Master.Instance;
        string ret = string.Empty;
        if ( masterInstance == null ) {
            Debug.LogError( "Master is not found." );
        }
        else {
            detail = masterInstance.FindEntity<CharaStyleEntity>().Find( id );
            if(detail == null) {
                Debug.LogError("Detail error. Please check id : " + id.ToString());
            }
            else {
                ret = detail.Name;
            }
        }
        return ret;
    }

    /// <summary>
    /// Gets the name of the force detail.
    /// </summary>
    /// <returns>The force detail name.</returns>
    /// <param name="id">Identifier.</param>
    private static string getForceDetailName( int id ) {
        ForceDetail detail = null;
        Master masterInstance = Master.Instance;
        string ret = string.Empty;
        if ( masterInstance == null ) {
            Debug.LogError( "Master is not found." );
        }
        else {
            detail = masterInstance.FindEntity<ForceEntity>().Find( id );
            if(detail == null) {
                Debug.LogError("Detail error. Please check id : " + id.ToString());
            }
            else {
                ret = detail.Name;
            }
        }
        return ret;
    }

    /// <summary>
    /// Gets the name of the group detail.
    /// </summary>
    /// <returns>The group detail name.</returns>
    /// <param name="id">Identifier.</param>
    private static string getGroupDetailName( int id ) {
        GroupDetail detail = null;
        Master masterInstance = Master.Instance;
        string ret = string.Empty;
        if ( masterInstance == null ) {
            Debug.LogError( "Master is not found." );
        }
        else {
            detail = masterInstance.FindEntity<GroupEntity>().Find( id );
            if(detail == null) {
                Debug.LogError("Detail error. Please check id : " + id.ToString());
            }
            else {
                ret = detail.Name;
            }
        }
        return ret;
    }

    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake() {
        // Keeps the component across scene loads; the card data itself is static and does not
        // depend on this object.
        DontDestroyOnLoad( this );
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
	void Start () {
	
	}

    /// <summary>
    /// Update this instance.
    /// </summary>
	void Update () {
	
	}

    /// <summary>
    /// Add the specified card.
    /// </summary>
    /// <param name="card">Card.</param>
    public static void Add( CardClass card ) {
        cardClass.Add( card );
    }

    /// <summary>
    /// Addpr the specified jsonString.
    /// </summary>
    /// <param name="jsonString">Json text.</param>
    public static void Add( string jsonString ) {
        IList list = (IList)Json.Deserialize( jsonString );
        Add( list );
    }

    /// <summary>
    /// Adds the specified list.
    /// </summary>
    /// <param name="list">List.</param>
	public static void Add( IList list ) {
		if ( list == null ) {
			DebugViewer.LogError ("[ERROR] CardCache add data is null.");
			return;
		}
		// カード新規獲得ならNEW付与
		Dictionary<string,object> newCardList = GetCache();
		foreach ( Dictionary<string, object> json in list ) {
			long serial = getLongValue( json , "cardSerial" );
			
			// A zero serial means the key was missing or unparsable, because getLongValue returns
			// 0 in both cases; such entries are skipped.
			if ( serial == 0 ) {
			    Debug.LogError("[GetCardList] Json data format error.");
				continue;
			}
			
			CardClass card = new CardClass( serial );
			card.CardSerial = serial;
			card.ItemNo = getIntValue( json , "itemNo" );
			card.CardLevel = getIntValue( json , "cardLevel" );
			card.Exp = getIntValue( json , "exp" );
			
			card.IsLock = getIntValue( json , "isLock" );
			card.Atk = getIntValue( json , "attack" );
			card.Hp = getIntValue( json , "hp" );
			card.Recover = getIntValue( json , "recover" );
			card.LimitBreakAtk = getIntValue( json , "limitbreakAttack" );
			card.LimitBreakHp = getIntValue( json , "limitbreakHp" );
			card.LimitBreakRecover = getIntValue( json , "limitbreakRecover" );
			card.SpecialAttackLevel = getIntValue( json , "specialAttackLevel" );
			card.CreateDate = getStringValue( json , "createDate" );
			// CreateNum is the numeric form of the date string, used to compare creation order.
			card.CreateNum = changeCreateDate( card.CreateDate );
			// Returns 1 for a serial not seen before and otherwise its stored flag; outside normal
			// mode it always returns 0.
			card.IsNew = SetNew( newCardList , serial );
			card.Price = getIntValue( json , "price" );
			card.Potential = ( card.Atk + card.Hp );
            card.Detail = getCardDetail( card.ItemNo ); // カードのマスタ情報を取得している.
            // Detail comes from the master data and can be null when the item number is unknown;
            // this line and the style bonuses read it directly.
            card.MaxPotential = ( card.Detail.AttackMax + card.Detail.HpMax + card.Detail.LimitbreakAttackMax + card.Detail.LimitbreakHpMax );

			if ( json.ContainsKey( "style1" ) ) {
				Dictionary<string , object> style1 = json[ "style1" ] as Dictionary<string , object>;
				card.Style1No = getIntValue( style1 , "charaStyleNo" );
				card.Style1Lv = getIntValue( style1 , "styleLevel" );
				card.Style1Exp = getIntValue( style1 , "exp" );
				// Style bonus = baseStyleExp × StyleExpUprate × level, truncated to an int; for
				// example 100 × 1.5 × 3 gives 450.
				card.Style1ExpBonus = ( int ) ( baseStyleExp * card.Detail.StyleExpUprate * card.Style1Lv );
			}
			if ( json.ContainsKey( "style2" ) ) {
				Dictionary<string , object> style = json[ "style2" ] as Dictionary<string , object>;
				card.Style2No = getIntValue( style , "charaStyleNo" );
				card.Style2Lv = getIntValue( style , "styleLevel" );
				card.Style2Exp = getIntValue( style , "exp" );
				card.Style2ExpBonus = ( int ) ( baseStyleExp * card.Detail.StyleExpUprate * card.Style2Lv );
			}
			cardClass.Add( card );
		}
		// The changed flag table is written back only in normal mode, so new cards loaded in a
		// room never receive a stored flag.
		UpdateCache( newCardList );
	}
	
	/// <summary>
	/// Removing '-', ' ' and ':' turns "YYYY-MM-DD hh:mm:ss" into the 14-digit number
	/// YYYYMMDDhhmmss, so numeric order equals time order. long.Parse throws if any other character
	/// is left, including on an empty string.
	/// </summary>
	public static long changeCreateDate( string createDate ) {
		long ret = 0;
		string createTarget = createDate;
		createTarget = createTarget.Replace( "-" , string.Empty );
		createTarget = createTarget.Replace( " " , string.Empty );
		createTarget = createTarget.Replace( ":" , string.Empty );
		ret = long.Parse( createTarget );
		return ret;
	}

    
    /// <summary>
    /// キャッシュを取得.
    /// </summary>
    /// <returns>The cache.</returns>
    public static Dictionary<string,object> GetCache() {
        // This key must be the same in GetCache and UpdateCache.
        string keyName = "CardList";
        object obj = LocalCache.Instance.Get( keyName );
        Dictionary<string,object> cache = obj as Dictionary<string,object>;
        if ( cache == null ) {
            cache = new Dictionary<string,object>();
        }
        return cache;
    }
    
    /// <summary>
    /// キャッシュを更新.
    /// </summary>
    /// <returns>The cache.</returns>
    /// <param name="cardList">Card list.</param>
    public static void UpdateCache( Dictionary<string,object> cardList ) {
        // The stored NEW flags are written only in normal mode; room and main modes leave them
        // unchanged.
        if ( accessCache != CacheNormal ) return;
        string keyName = "CardList";
        LocalCache.Instance.Add( keyName , cardList );
    }


    /// <summary>
    /// 新規フラグを付与.
    /// </summary>
    /// <param name="serial">Serial.</param>
    /// <param name="newFlag">If set to <c>true</c> new flag.</param>
    public static int SetNew( long serial , bool newFlag = true , bool delFlag = false ) {
        int ret = 0;
        bool execFlag = false;

        if ( serial <= 0 || accessCache != CacheNormal ) return ret;

        Dictionary<string,object> cardList = GetCache();
        if ( delFlag ) {
            if ( cardList.ContainsKey( serial.ToString() ) ) {
                execFlag = true;
                cardList.Remove( serial.ToString() );
            }
        }
        else if ( newFlag ) {
            if ( !cardList.ContainsKey( serial.ToString() ) ) {
                ret = 1;
                execFlag = true;
                cardList.Add( serial.ToString() , 1 );
            }
            else {
                // For a serial already stored, the stored value (1 or 0) is returned unchanged, so
                // a checked card stays unmarked.
                ret = int.Parse( cardList[ serial.ToString() ].ToString() );
            }
        }
        else {
            if ( cardList.ContainsKey( serial.ToString() ) ) {
                execFlag = true;
                cardList[ serial.ToString() ] = 0;
            }
            else {
                execFlag = true;
                cardList.Add( serial.ToString() , 0 );
            }
        }

        if ( execFlag ) {
            UpdateCache( cardList );
        }
        return ret;
    }

    /// <summary>
    /// 新規取得分のフラグ付与.
    /// </summary>
    /// <returns>The new.</returns>
    /// <param name="cardList">Card list.</param>
    /// <param name="newFlag">If set to <c>true</c> new flag.</param>
    public static int SetNew( Dictionary<string,object> cardList , long serial , bool newFlag = true ) {
        int ret = 0;

        if ( serial <= 0 || accessCache != CacheNormal ) return ret;
        if ( cardList == null ) return ret;
        
        if ( newFlag ) {
            if ( !cardList.ContainsKey( serial.ToString() ) ) {
                ret = 1;
                cardList.Add( serial.ToString() , 1 );
            }
            else {
                ret = int.Parse( cardList[ serial.ToString() ].ToString() );
            }
        }
        else {
            if ( cardList.ContainsKey( serial.ToString() ) ) {
                cardList[ serial.ToString() ] = 0;
            }
        }
        return ret;
    }

    /// <summary>
    /// 新規フラグを付与.
    /// </summary>
    /// <param name="serials">Serials.</param>
    public static void SetNew( IList serials ) {
        // serials.Count is read before the null check below, so the list must not be null.
        // Dictionary.Add throws if a serial is already stored.
        if ( serials.Count == 0 || accessCache != CacheNormal ) return;
        Dictionary<string,object> cardList = GetCache();
        if ( serials != null ) {
            foreach ( object serial in serials ) {
                cardList.Add( serial.ToString() , 1 );
            }
        }
        UpdateCache( cardList );
    }

    /// <summary>
    /// 新規確認済み
    /// </summary>
    /// <param name="serial">Serial.</param>
    public static void Checked( long serial ) {
        SetNew( serial , false );
    }

    /// <summary>
    /// 削除.
    /// </summary>
    /// <param name="serial">Serial.</param>
    public static void Delete( long serial ) {
        SetNew( serial , false , true );
    }


    /// <summary>
    /// Updates the card.
    /// </summary>
    /// <param name="jsonString">Json text.</param>
    public static void UpdateCard( string jsonString ) {
        // Accepts a single object as well as an array by wrapping it in brackets.
        if ( !jsonString.StartsWith( "[" ) ) jsonString = "[" + jsonString + "]";
        IList list = (IList)Json.Deserialize( jsonString );
        UpdateCard( list );
    }

    /// <summary>
    /// Updates the card.
    /// </summary>
    /// <param name="list">List.</param>
    public static void UpdateCard( IList list ) {
        foreach ( Dictionary<string,object> json in list ) {
            UpdateCard( json );
        }
        
    }

    /// <summary>
    /// Updates the card.
    /// </summary>
    /// <param name="json">Json.</param>
    /// <param name="remove">If set to <c>true</c> remove.</param>
    public static void UpdateCard( Dictionary<string,object> json , bool remove = false ) {
        // Direct casts: each of the three keys must be present, otherwise the indexer throws; a
        // value that is present but not an object makes the cast throw.
        Dictionary<string , object> cardAdd = ( Dictionary<string , object> ) json[ "cardAdd" ];
        Dictionary<string , object> cardDel = ( Dictionary<string , object> ) json[ "cardDel" ];
        Dictionary<string , object> zeni = ( Dictionary<string , object> ) json[ "zeni" ];
        
        long serial = getLongValue( cardAdd , "cardSerial" );
		
		if ( serial == 0 ) {
		    Debug.LogError("[UpdateCard] Json data format error.");
			return;
		}

        // キャッシュのカード情報を最新にする.
        if ( !remove ) {
            CardClass card = Find( serial );
            SetNewSerial( 0 );
            if ( card == null ) {
                SetNewSerial( serial );
                card = Find( GetTargetSerial() );
            }
            // The snapshot is taken before any field is overwritten, so GetOldCard returns the
            // values as they were before this update.
            oldCardClass = new CardClass( card );

            // A new serial means the server sent a card the working list does not hold yet, so a
            // fresh card is built and its master detail looked up before the fields below are
            // filled.
            if(GetNewSerial() != 0)
            {
                card = new CardClass( serial );
                card.ItemNo = getIntValue( cardAdd , "itemNo" );
                card.Detail = getCardDetail( card.ItemNo );
            }

            card.CardLevel = getIntValue( cardAdd , "cardLevel" );
            card.Exp = getIntValue( cardAdd , "exp" );
            card.IsLock = getIntValue( cardAdd , "isLock" );
            card.Atk = getIntValue( cardAdd , "attack" );
            card.Hp = getIntValue( cardAdd , "hp" );
            card.Recover = getIntValue( cardAdd , "recover" );
            card.LimitBreakAtk = getIntValue( cardAdd , "limitbreakAttack" );
            card.LimitBreakHp = getIntValue( cardAdd , "limitbreakHp" );
            card.LimitBreakRecover = getIntValue( cardAdd , "limitbreakRecover" );
            card.SpecialAttackLevel = getIntValue( cardAdd , "specialAttackLevel" );
            card.CreateDate = getStringValue( cardAdd , "createDate" );
            card.CreateNum = changeCreateDate( card.CreateDate );
            card.Potential = ( card.Atk + card.Hp );
            // MaxPotential here sums only attack and hp maxima, while Add also includes the
            // limit-break maxima.
            card.MaxPotential = ( card.Detail.AttackMax + card.Detail.HpMax );
            
            if ( cardAdd.ContainsKey( "style1" ) ) {
                Dictionary<string , object> style1 = cardAdd[ "style1" ] as Dictionary<string , object>;
                card.Style1No = getIntValue( style1 , "charaStyleNo" );
                card.Style1Lv = getIntValue( style1 , "styleLevel" );
                card.Style1Exp = getIntValue( style1 , "exp" );
                card.Style1ExpBonus = ( int ) ( baseStyleExp * card.Detail.StyleExpUprate * card.Style1Lv );
            }
            if ( cardAdd.ContainsKey( "style2" ) ) {
                Dictionary<string , object> style = cardAdd[ "style2" ] as Dictionary<string , object>;
                card.Style2No = getIntValue( style , "charaStyleNo" );
                card.Style2Lv = getIntValue( style , "styleLevel" );
                card.Style2Exp = getIntValue( style , "exp" );
                card.Style2ExpBonus = ( int ) ( baseStyleExp * card.Detail.StyleExpUprate * card.Style2Lv );
            }
            // Only a newly built card is appended; an existing card was edited in place through
            // its reference.
            if ( GetNewSerial() != 0 ) {
                cardClass.Add( card );
            }
        }
        
        // The removal branch reads only cardDel and zeni, and the cardAdd serial check above still
        // has to pass first.
        if ( remove ) {
            IList cardSerialList = ( IList ) cardDel[ "cardSerial" ];
            if(cardSerialList != null) {
                foreach ( var cardSerial in cardSerialList ) {
                    Remove( long.Parse( cardSerial.ToString() ) );
                }
            }
            
            // The player's money is replaced with the server's "after" value rather than adjusted
            // locally.
            if(zeni != null) {
	            long zeniAfter = getLongValue( zeni , "after" );
	            Hashtable param = new Hashtable();
	            param.Add( "zeni" , zeniAfter );
	            PlayerParameterCache.Set( param );
	        }
        }
    }
    
    /// <summary>
    /// Remove the specified serial.
    /// </summary>
    /// <param name="serial">Serial.</param>
    public static bool Remove( long serial ) {
        // Removal goes through List.Remove with a card built from the serial alone, so it depends
        // on how CardClass equality is defined; the stored NEW flag is then deleted as well.
        cardClass.Remove( new CardClass( serial ) );
        Delete( serial );
        return true;
    }

    /// <summary>
    /// Find the specified serial.
    /// </summary>
    /// <param name="serial">Serial.</param>
    public static CardClass Find( long serial ) {
        CardClass card = cardClass.Find( delegate( CardClass item ) {
            return item.CardSerial == serial;
        } );
        // A serial of 0 or less is looked up without logging.
        if ( card == null && serial > 0 ) {
           Debug.Log( "Serial [ " + serial + " ] is not found." );
        }
        return card;
    }
    
    /// <summary>
    /// Get the specified serial and keyList.
    /// </summary>
    /// <param name="serial">Serial.</param>
    /// <param name="keyList">Key list.</param>
    public static Hashtable Get( long serial , List<string> keys ) {
        Hashtable ret = new Hashtable();
        CardClass card = Find( serial );
        if ( card == null ) {
           if ( serial > 0 ) Debug.Log( "Serial [ " + serial + " ] is not found." );
            return ret;
        }
        foreach ( string key in keys ) {
            ret.Add( key , card.Get( key ) );
        }
        return ret;
    }
    
    /// <summary>
    /// Get the specified serial and key.
    /// </summary>
    /// <param name="serial">Serial.</param>
    /// <param name="keyList">Key string.</param>
    public static string Get( long serial , string key ) {
        string ret = string.Empty;
        CardClass card = Find( serial );
        if ( card == null ) {
           if ( serial > 0 ) Debug.Log( "Serial [ " + serial + " ] is not found." );
            return ret;
        }
        ret = card.Get( key );
        return ret;
    }
    
    /// <summary>
    /// Set the specified serial and hash.
    /// </summary>
    /// <param name="serial">Serial.</param>
    /// <param name="hash">Hash.</param>
    public static bool Set( long serial , Hashtable hash ) {
        CardClass card = Find( serial );
        if ( card == null ) {
           if ( serial > 0 ) Debug.Log( "Serial [ " + serial + " ] is not found." );
            return false;
        }
        foreach ( string key in hash.Keys ) {
            card.Set( key , hash[ key ].ToString() );
        }
        return true;
    }
    
    /// <summary>
    /// Count this instance.
    /// </summary>
    public static int Count() {
        return cardClass.Count;
    }

    /// <summary>
    /// Counts the main.
    /// </summary>
    /// <returns>The main.</returns>
    public static int CountMain() {
        return mainClass.Count;
    }
    /// <summary>
    /// Clear this instance.
    /// </summary>
    public static void Clear() {
        cardClass.Clear();
    }

    /// <summary>
    /// Gets the int value.
    /// </summary>
    /// <returns>The int value.</returns>
    /// <param name="json">Json.</param>
    /// <param name="key">Key.</param>
    private static int getIntValue( Dictionary<string , object> json , string key ) {
        // Returns 0 both for a missing key and for an unparsable value, so callers cannot tell 0
        // from an error.
        int val = 0;
        if ( json != null && json.ContainsKey( key ) ) {
            if ( int.TryParse( json[ key ].ToString() , out val ) ) {
                val = int.Parse( json[ key ].ToString() );
            }
            else {
               Debug.Log( "Json : key [ " + key + " ] is format error." );
            }
        }
        else {
           Debug.Log( "Json : key [ " + key + " ] is not found." );
        }
        return val;
    }
    
    /// <summary>
    /// Gets the long value.
    /// </summary>
    /// <returns>The long value.</returns>
    /// <param name="json">Json.</param>
    /// <param name="key">Key.</param>
    private static long getLongValue( Dictionary<string , object> json , string key ) {
        long val = 0;
        if ( json != null && json.ContainsKey( key ) ) {
            if ( long.TryParse( json[ key ].ToString() , out val ) ) {
                val = long.Parse( json[ key ].ToString() );
            }
            else {
                Debug.Log( "Json : key [ " + key + " ] is format error." );
            }
        }
        else {
           Debug.Log( "Json : key [ " + key + " ] is not found." );
        }
        return val;
    }

    /// <summary>
    /// Gets the string value.
    /// </summary>
    /// <returns>The string value.</returns>
    /// <param name="json">Json.</param>
    /// <param name="key">Key.</param>
    private static string getStringValue( Dictionary<string , object> json , string key ) {
        string val = string.Empty;
        if ( json != null && json.ContainsKey( key ) ) {
            val = json[ key ].ToString();
        }
        else {
           Debug.Log( "Json : key [ " + key + " ] is not found." );
        }
        return val;
    }
    
    /// <summary>
    /// Sorts the body.
    /// </summary>
    /// <returns>The body.</returns>
    /// <param name="x">The x coordinate.</param>
    /// <param name="y">The y coordinate.</param>
    /// <param name="orgX">Org x.</param>
    /// <param name="orgY">Org y.</param>
    private static int sortBody( int x , int y , CardClass orgX , CardClass orgY ) {
        // Compares the main key first and moves to the tie-breakers only on a tie: force
        // descending-weight, then rarity reversed, group, sort number, and card level reversed.
        // Returning only -1, 0 or 1 keeps the signs consistent.
        int result = x - y;
        if ( result > 0 ) {
            return 1;
        } else if ( result < 0 ) {
            return -1;
        }

        // 陣営順（大きい方が優先順が高い）
        result = orgX.Detail.ForceNo - orgY.Detail.ForceNo;
        if ( result > 0 ) {
            return 1;
        } else if ( result < 0 ) {
            return -1;
        }

        // レア度順（小さい方が優先順が高い）
        result = orgX.Detail.RareNo - orgY.Detail.RareNo;
        if ( result > 0 ) {
            return -1;
        } else if ( result < 0 ) {
            return 1;
        }

        // カード群(グループ)順（大きい方が優先順が高い）
        result = orgX.Detail.GroupNo - orgY.Detail.GroupNo;
        if ( result > 0 ) {
            return 1;
        } else if ( result < 0 ) {
            return -1;
        }

        // 並び順№順（大きい方が優先順が高い）
        result = orgX.Detail.SortNo - orgY.Detail.SortNo;
        if ( result > 0 ) {
            return 1;
        } else if ( result < 0 ) {
            return -1;
        }

        // カードレベル順（小さい方が優先順が高い）
        result = orgX.CardLevel - orgY.CardLevel;
        if ( result > 0 ) {
            return -1;
        } else if ( result < 0 ) {
            return 1;
        }

        return 0;
    }
    
    // 同一並び中でカードシリアル順
    /// <summary>
    /// Sorts the body long.
    /// </summary>
    /// <returns>The body long.</returns>
    /// <param name="x">The x coordinate.</param>
    /// <param name="y">The y coordinate.</param>
    /// <param name="orgX">Org x.</param>
    /// <param name="orgY">Org y.</param>
    private static int sortBodyLong( long x , long y , CardClass orgX , CardClass orgY ) {
        // x - y on longs; for serials or 14-digit dates the difference fits easily in a long. Ties
        // fall back to the master sort number only.
        long result = x - y;
        if ( result > 0 ) {
            return 1;
        } else if ( result < 0 ) {
            return -1;
        }
        result = orgX.Detail.SortNo - orgY.Detail.SortNo;
        if ( result > 0 ) {
            return 1;
        } else if ( result < 0 ) {
            return -1;
        }
        return 0;
    }
    
    /// <summary>
    /// Sorts the system.
    /// </summary>
    /// <param name="key">Key.</param>
    /// <param name="sortType">Sort type.</param>
    public static void Sort( string key , int sortType = 1 ) {
        // Keys are case-insensitive, and an unknown key falls to card-level order.
        key = key.ToLower();

        // カードシリアル順でソート後に改めて各項目でソート.
        cardClass.Sort( delegate( CardClass x , CardClass y ) {
            return sortBodyLong(x.CardSerial ,y.CardSerial , x , y);
        } );
        
        switch ( key ) {
            case "favorite":
                // お気に入り順
                if ( sortType == 0 ) {
                    cardClass.Sort( delegate( CardClass x , CardClass y ) {
                        return sortBody( int.Parse(x.Get("islock")) , int.Parse(y.Get("islock")) , x , y);
                    } );
                }
                else {
                    cardClass.Sort( delegate( CardClass x , CardClass y ) {
                        return sortBody( int.Parse(y.Get("islock")) , int.Parse(x.Get("islock") ) , x , y);
                    } );
                }
                break;
            case "force":
                // 陣営順
                if ( sortType == 1 ) {
                    cardClass.Sort( delegate( CardClass x , CardClass y ) {
                        return sortBody( x.Detail.ForceNo , y.Detail.ForceNo , x , y);
                    } );
                }
                else {
                    cardClass.Sort( delegate( CardClass x , CardClass y ) {
                        return sortBody( y.Detail.ForceNo , x.Detail.ForceNo , x , y);
                    } );
                }
                break;
            case "group":
                // カード群
                if ( sortType == 1 ) {
                    cardClass.Sort( delegate( CardClass x , CardClass y ) {
                        return sortBody( x.Detail.GroupNo , y.Detail.GroupNo , x , y);
                    } );
                }
                else {
                    cardClass.Sort( delegate( CardClass x , CardClass y ) {
                        return sortBody( y.Detail.GroupNo , x.Detail.GroupNo , x , y);
                    } );
                }
                break;
            case "createdate":
                // 作成日時
                if ( sortType == 0 ) {
                    cardClass.Sort( delegate( CardClass x , CardClass y ) {
                        return sortBodyLong( x.CreateNum , y.CreateNum , x , y);
                    } );
                }
                else {
                    cardClass.Sort( delegate( CardClass x , CardClass y ) {
                        return sortBodyLong( y.CreateNum , x.CreateNum , x , y);
                    } );
                }
                break;
            case "cardlevel":
                // カードレベル
                if ( sortType == 0 ) {
                    cardClass.Sort( delegate( CardClass x , CardClass y ) {
                        return sortBody( x.CardLevel , y.CardLevel , x , y);
                    } );
                }
                else {
                    cardClass.Sort( delegate( CardClass x , CardClass y ) {
                        return sortBody( y.CardLevel , x.CardLevel , x , y);
                    } );
                }
                break;
            case "rarenow":
                // レアリティ
                if ( sortType == 0 ) {
                    cardClass.Sort( delegate( CardClass x , CardClass y ) {
                        return sortBody( x.Detail.RareNo , y.Detail.RareNo , x , y);
                    } );
                }
                else {
                    cardClass.Sort( delegate( CardClass x , CardClass y ) {
                        return sortBody( y.Detail.RareNo , x.Detail.RareNo , x , y);
                    } );
                }
                break;
            case "atk":
                // 強化攻撃力
                if ( sortType == 0 ) {
                    cardClass.Sort( delegate( CardClass x , CardClass y ) {
                        return sortBody( x.Atk + x.LimitBreakAtk , y.Atk + y.LimitBreakAtk , x , y);
                    } );
                }
                else {
                    cardClass.Sort( delegate( CardClass x , CardClass y ) {
                        return sortBody( y.Atk + y.LimitBreakAtk , x.Atk + x.LimitBreakAtk , x , y);
                    } );
                }
                break;
            case "hp":
                // 強化HP
                if ( sortType == 0 ) {
                    cardClass.Sort( delegate( CardClass x , CardClass y ) {
                        return sortBody( x.Hp + x.LimitBreakHp , y.Hp + y.LimitBreakHp , x , y);
                    } );
                }
                else {
                    cardClass.Sort( delegate( CardClass x , CardClass y ) {
                        return sortBody( y.Hp + y.LimitBreakHp , x.Hp + x.LimitBreakHp , x , y);
                    } );
                }
                break;
            case "recover":
                // 強化体力回復
                if ( sortType == 0 ) {
                    cardClass.Sort( delegate( CardClass x , CardClass y ) {
                        return sortBody( x.Recover + x.LimitBreakRecover , y.Recover + y.LimitBreakRecover , x , y);
                    } );
                }
                else {
                    cardClass.Sort( delegate( CardClass x , CardClass y ) {
                        return sortBody( y.Recover + y.LimitBreakRecover , x.Recover + x.LimitBreakRecover , x , y);
                    } );
                }
                break;
            case "potential":
                // 素ポテンシャル
                if ( sortType == 0 ) {
                    cardClass.Sort( delegate( CardClass x , CardClass y ) {
                        return sortBody( x.SortPotential , y.SortPotential , x , y );
                    } );
                }
                else {
                    cardClass.Sort( delegate( CardClass x , CardClass y ) {
                        return sortBody( y.SortPotential , x.SortPotential , x , y );
                    } );
                }
                break;
            case "maxpotential":
                // 際限ポテンシャル
                if ( sortType == 0 ) {
                    cardClass.Sort( delegate( CardClass x , CardClass y ) {
                        return sortBody( x.MaxPotential , y.MaxPotential , x , y );
                    } );
                }
                else {
                    cardClass.Sort( delegate( CardClass x , CardClass y ) {
                        return sortBody( y.MaxPotential , x.MaxPotential , x , y );
                    } );
                }
                break;
            case "limitbreak":
                // 限界突破（ATK限界突破合計＋HP限界突破合計）
                if ( sortType == 0 ) {
                    cardClass.Sort( delegate( CardClass x , CardClass y ) {
                        return sortBody( x.LimitBreakTotal, y.LimitBreakTotal, x , y );
                    } );
                }
                else {
                    cardClass.Sort( delegate( CardClass x , CardClass y ) {
                        return sortBody( y.LimitBreakTotal, x.LimitBreakTotal, x , y );
                    } );
                }
                break;
            // "style" leaves the list in the serial order from the first pass.
            case "style":
                break;
            case "special":
                // スペシャル攻撃レベル
                if ( sortType == 0 ) {
                    cardClass.Sort( delegate( CardClass x , CardClass y ) {
                        return sortBody( x.SpecialAttackLevel , y.SpecialAttackLevel , x , y );
                    } );
                }
                else {
                    cardClass.Sort( delegate( CardClass x , CardClass y ) {
                        return sortBody( y.SpecialAttackLevel , x.SpecialAttackLevel , x , y );
                    } );
                }
                break;
            case "price":
                // 売却価格
                if ( sortType == 0 ) {
                    cardClass.Sort( delegate( CardClass x , CardClass y ) {
                        // Each comparison computes a sell price through Calc, so this sort costs a
                        // price calculation for every comparison.
                        return sortBody( GetSellPrice(x.CardSerial) , GetSellPrice(y.CardSerial) , x , y );
                    } );
                }
                else {
                    cardClass.Sort( delegate( CardClass x , CardClass y ) {
                        return sortBody( GetSellPrice(y.CardSerial) , GetSellPrice(x.CardSerial) , x , y );
                    } );
                }
                break;
            default:
                // カードレベル順
                if ( sortType == 0 ) {
                    cardClass.Sort( delegate( CardClass x , CardClass y ) {
                        return sortBody( x.CardLevel , y.CardLevel , x , y);
                    } );
                }
                else {
                    cardClass.Sort( delegate( CardClass x , CardClass y ) {
                        return sortBody( y.CardLevel , x.CardLevel , x , y);
                    } );
                }
                break;
        }
    }

    
    /// <summary>
    /// Gets the serial.
    /// </summary>
    /// <returns>The serial.</returns>
    /// <param name="num">Number.</param>
    public static long GetSerial( int num ) {
        // All index-based getters take a position in the current working list, valid only until
        // the next sort, add or remove; an index outside 0..Count-1 throws.
        return cardClass[ num ].CardSerial;
    }

    /// <summary>
    /// Gets the card level.
    /// </summary>
    /// <returns>The card level.</returns>
    /// <param name="num">Number.</param>
    public static int GetCardLevel( int num ) {
        return cardClass[ num ].CardLevel;
    }

    /// <summary>
    /// Gets the max level.
    /// </summary>
    /// <returns>The max level.</returns>
    /// <param name="num">Number.</param>
    public static int GetMaxLevel( int num ) {
        return cardClass[ num ].Detail.CardLevelMax;
    }
    
    /// <summary>
    /// Gets the rare.
    /// </summary>
    /// <returns>The rare.</returns>
    /// <param name="num">Number.</param>
    public static int GetRare( int num ) {
        return cardClass[ num ].Detail.RareNo;
    }
    
    /// <summary>
    /// Gets the atk.
    /// </summary>
    /// <returns>The atk.</returns>
    /// <param name="num">Number.</param>
    public static int GetAtk( int num ) {
        return cardClass[ num ].Atk;
    }

    /// <summary>
    /// Gets the atk total.
    /// </summary>
    /// <returns>The atk total.</returns>
    /// <param name="num">Number.</param>
    public static int GetAtkTotal( int num ) {
        return cardClass[ num ].Atk + cardClass[ num ].LimitBreakAtk;
    }
    
    /// <summary>
    /// Gets the max atk.
    /// </summary>
    /// <returns>The max atk.</returns>
    /// <param name="num">Number.</param>
    public static int GetMaxAtk( int num ) {
        return cardClass[ num ].Detail.AttackMax;
    }
    
    /// <summary>
    /// Gets the hp.
    /// </summary>
    /// <returns>The hp.</returns>
    /// <param name="num">Number.</param>
    public static int GetHp( int num ) {
        return cardClass[ num ].Hp;
    }

    /// <summary>
    /// Gets the hp total.
    /// </summary>
    /// <returns>The hp total.</returns>
    /// <param name="num">Number.</param>
    public static int GetHpTotal( int num ) {
        return cardClass[ num ].Hp + cardClass[ num ].LimitBreakHp;
    }
    
    /// <summary>
    /// Gets the max hp.
    /// </summary>
    /// <returns>The max hp.</returns>
    /// <param name="num">Number.</param>
    public static int GetMaxHp( int num ) {
        return cardClass[ num ].Detail.HpMax;
    }
    
    /// <summary>
    /// Gets the recover.
    /// </summary>
    /// <returns>The recover.</returns>
    /// <param name="num">Number.</param>
    public static int GetRecover( int num ) {
        return cardClass[ num ].Recover;
    }
    
    /// <summary>
    /// Gets the recover total.
    /// </summary>
    /// <returns>The recover total.</returns>
    /// <param name="num">Number.</param>
    public static int GetRecoverTotal( int num ) {
        return cardClass[ num ].Recover + cardClass[ num ].LimitBreakRecover;
    }
    
    /// <summary>
    /// Gets the limit break atk.
    /// </summary>
    /// <returns>The limit break atk.</returns>
    /// <param name="num">Number.</param>
    public static int GetLimitBreakAtk( int num ) {
        return cardClass[ num ].LimitBreakAtk;
    }
    
    /// <summary>
    /// Gets the limit break hp.
    /// </summary>
    /// <returns>The limit break hp.</returns>
    /// <param name="num">Number.</param>
    public static int GetLimitBreakHp( int num ) {
        return cardClass[ num ].LimitBreakHp;
    }
    
    /// <summary>
    /// Gets the limit break recover.
    /// </summary>
    /// <returns>The limit break recover.</returns>
    /// <param name="num">Number.</param>
    public static int GetLimitBreakRecover( int num ) {
        return cardClass[ num ].LimitBreakRecover;
    }
    
    /// <summary>
    /// Gets the potential.
    /// </summary>
    /// <returns>The potential.</returns>
    /// <param name="num">Number.</param>
    public static int GetPotential( int num ) {
        return cardClass[ num ].Potential;
    }
    
    /// <summary>
    /// Gets the potential total.
    /// </summary>
    /// <returns>The potential total.</returns>
    /// <param name="num">Number.</param>
    public static int GetPotentialTotal( int num ) {
        return cardClass[ num ].Atk + cardClass[ num ].Hp + cardClass[ num ].LimitBreakAtk + cardClass[ num ].LimitBreakHp;
    }
    
    /// <summary>
    /// Gets the max potential.
    /// </summary>
    /// <returns>The max potential.</returns>
    /// <param name="num">Number.</param>
    public static int GetMaxPotential( int num ) {
        return cardClass[ num ].Detail.AttackMax + cardClass[ num ].Detail.HpMax + cardClass[ num ].Detail.LimitbreakAttackMax + cardClass[ num ].Detail.LimitbreakHpMax;
    }

    /// <summary>
    /// Gets the lbk number.
    /// </summary>
    /// <returns>The lbk number.</returns>
    /// <param name="num">Number.</param>
    public static int GetLbkCnt( int num ) {
        // Always 0, whatever index is passed.
        return 0;
    }

    /// <summary>
    /// Gets the price.
    /// </summary>
    /// <returns>The price.</returns>
    /// <param name="num">Number.</param>
    public static int GetPrice( int num ) {
        return cardClass[ num ].Price;
    }

    /// <summary>
    /// Gets the max param.
    /// </summary>
    /// <returns>The max param.</returns>
    /// <param name="num">Number.</param>
    public static int GetMaxParam( int num ) {
        return cardClass[ num ].Detail.AttackMax + cardClass[ num ].Detail.HpMax + cardClass[ num ].Detail.RecoverMax + 
            cardClass[ num ].Detail.LimitbreakAttackMax + cardClass[ num ].Detail.LimitbreakHpMax + cardClass[ num ].Detail.LimitbreakRecoverMax;
    }

    /// <summary>
    /// Gets the now param.
    /// </summary>
    /// <returns>The now param.</returns>
    /// <param name="num">Number.</param>
    public static int GetNowParam( int num ) {
        return cardClass[ num ].Atk + cardClass[ num ].Hp + cardClass[ num ].Recover +
            cardClass[ num ].LimitBreakAtk + cardClass[ num ].LimitBreakHp + cardClass[ num ].LimitBreakRecover;
    }
    
    /// <summary>
    /// Gets the skill no.
    /// </summary>
    /// <returns>The skill no.</returns>
    /// <param name="num">Number.</param>
    public static string GetSkillNo( int num ) {
        return cardClass[ num ].Detail.SpecialAttackNo.ToString();
    }
    
    /// <summary>
    /// Gets the name of the skill.
    /// </summary>
    /// <returns>The skill name.</returns>
    /// <param name="num">Number.</param>
    public static string GetSkillName( int num ) {
        return getSpecialAttackDetailName( cardClass[ num ].Detail.SpecialAttackNo );
    }
    
    /// <summary>
    /// Gets the skill level.
    /// </summary>
    /// <returns>The skill level.</returns>
    /// <param name="num">Number.</param>
    public static string GetSkillLevel( int num ) {
        return cardClass[ num ].SpecialAttackLevel.ToString();
    }
    
    /// <summary>
    /// Gets the style no1.
    /// </summary>
    /// <returns>The style no1.</returns>
    /// <param name="num">Number.</param>
    public static int GetStyleNo1( int num ) {
        return cardClass[ num ].Style1No;
    }
    
    /// <summary>
    /// Gets the name of the style.
    /// </summary>
    /// <returns>The style name.</returns>
    /// <param name="num">Number.</param>
    public static string GetStyleName1( int num ) {
        return getStyleDetailName( cardClass[ num ].Style1No );
    }
    
    /// <summary>
    /// Gets the style level1.
    /// </summary>
    /// <returns>The style level1.</returns>
    /// <param name="num">Number.</param>
    public static int GetStyleLevel1( int num ) {
        return cardClass[ num ].Style1Lv;
    }
    
    /// <summary>
    /// Gets the style max exp1.
    /// </summary>
    /// <returns>The style max exp1.</returns>
    /// <param name="num">Number.</param>
    public static int GetStyleMaxExp1( int num ) {
        // 100は固定！参照元より.
        return 100;
    }

    /// <summary>
    /// Gets the style exp1.
    /// </summary>
    /// <returns>The style exp1.</returns>
    /// <param name="num">Number.</param>
    public static int GetStyleExp1( int num ) {
        return cardClass[ num ].Style1Exp;
    }
    
    /// <summary>
    /// Gets the style no2.
    /// </summary>
    /// <returns>The style no2.</returns>
    /// <param name="num">Number.</param>
    public static int GetStyleNo2( int num ) {
        return cardClass[ num ].Style2No;
    }
    
    /// <summary>
    /// Gets the name of the style.
    /// </summary>
    /// <returns>The style name.</returns>
    /// <param name="num">Number.</param>
    public static string GetStyleName2( int num ) {
        return getStyleDetailName( cardClass[ num ].Style2No );
    }
    
    /// <summary>
    /// Gets the style level2.
    /// </summary>
    /// <returns>The style level2.</returns>
    /// <param name="num">Number.</param>
    public static int GetStyleLevel2( int num ) {
        return cardClass[ num ].Style2Lv;
    }
    
    /// <summary>
    /// Gets the style max exp2.
    /// </summary>
    /// <returns>The style max exp2.</returns>
    /// <param name="num">Number.</param>
    public static int GetStyleMaxExp2( int num ) {
        // 100は固定！参照元より.
        return 100;
    }

    /// <summary>
    /// Gets the style exp2.
    /// </summary>
    /// <returns>The style exp2.</returns>
    /// <param name="num">Number.</param>
    public static int GetStyleExp2( int num ) {
        return cardClass[ num ].Style2Exp;
    }
    
    /// <summary>
    /// Gets the image.
    /// </summary>
    /// <returns>The image.</returns>
    /// <param name="num">Number.</param>
    public static string GetImage( int num ) {
        return cardClass[ num ].Img;
    }
    
    /// <summary>
    /// Gets the force.
    /// </summary>
    /// <returns>The force.</returns>
    /// <param name="num">Number.</param>
    public static int GetForce( int num ) {
        return cardClass[ num ].Detail.ForceNo;
    }
    
    /// <summary>
    /// Gets the name of the force.
    /// </summary>
    /// <returns>The force name.</returns>
    /// <param name="num">Number.</param>
    public static string GetForceName( int num ) {
        return getForceDetailName( cardClass[ num ].Detail.ForceNo );
    }

    /// <summary>
    /// Gets the group.
    /// </summary>
    /// <returns>The group.</returns>
    /// <param name="num">Number.</param>
    public static int GetGroup( int num ) {
        return cardClass[ num ].Detail.GroupNo;
    }
    
    /// <summary>
    /// Gets the name of the group.
    /// </summary>
    /// <returns>The group name.</returns>
    /// <param name="num">Number.</param>
    public static string GetGroupName( int num ) {
        return getGroupDetailName( cardClass[ num ].Detail.GroupNo );
    }

    /// <summary>
    /// Gets the rare now.
    /// </summary>
    /// <returns>The rare now.</returns>
    /// <param name="num">Number.</param>
    public static int GetRareNow( int num ) {
        return cardClass[ num ].Detail.RareNo;
    }
    
    /// <summary>
    /// Gets the is new.
    /// </summary>
    /// <returns>The is new.</returns>
    /// <param name="num">Number.</param>
    public static int GetIsNew( int num ) {
        return cardClass[ num ].IsNew;
    }

    /// <summary>
    /// Gets the is lock.
    /// </summary>
    /// <returns>The is lock.</returns>
    /// <param name="num">Number.</param>
    public static int GetIsLock( int num ) {
        return cardClass[ num ].IsLock;
    }

    /// <summary>
    /// Gets the is team.
    /// </summary>
    /// <returns>The is team.</returns>
    /// <param name="num">Number.</param>
    public static int GetIsTeam( int num ) {
        return cardClass[ num ].IsTeam;
    }

    /// <summary>
    /// Gets the item number.
    /// </summary>
    /// <returns>The item number.</returns>
    /// <param name="num">Number.</param>
    public static int GetItemNo( int num ) {
        return cardClass[ num ].ItemNo;
    }
    
    /// <summary>
    /// Gets the chara no.
    /// </summary>
    /// <returns>The chara no.</returns>
    /// <param name="num">Number.</param>
    public static int GetCharaNo( int num ) {
        return cardClass[ num ].Detail.CharaNo;
    }
    
    /// <summary>
    /// Gets the exp.
    /// </summary>
    /// <returns>The exp.</returns>
    /// <param name="num">Number.</param>
    public static int GetExp( int num ) {
        return cardClass[ num ].Exp;
    }
    
    /// <summary>
    /// Gets the special attack level.
    /// </summary>
    /// <returns>The special attack level.</returns>
    /// <param name="num">Number.</param>
    public static int GetSpecialAttackLevel( int num ) {
        return cardClass[ num ].SpecialAttackLevel;
    }
    
    /// <summary>
    /// Gets the style1 exp bonus.
    /// </summary>
    /// <returns>The style1 exp bonus.</returns>
    /// <param name="num">Number.</param>
    public static int GetStyle1ExpBonus( int num ) {
        return cardClass[ num ].Style1ExpBonus;
    }

    /// <summary>
    /// Gets the style2 exp bonus.
    /// </summary>
    /// <returns>The style2 exp bonus.</returns>
    /// <param name="num">Number.</param>
    public static int GetStyle2ExpBonus( int num ) {
        return cardClass[ num ].Style2ExpBonus;
    }
    
    /// <summary>
    /// Gets the value.
    /// </summary>
    /// <returns>The value.</returns>
    /// <param name="num">Number.</param>
    /// <param name="key">Key.</param>
    public static string GetValue( int num , string key ) {
        return cardClass[ num ].Get( key );
    }
    
    /// <summary>
    /// Gets the name.
    /// </summary>
    /// <returns>The name.</returns>
    /// <param name="num">Number.</param>
    public static string GetName( int num ) {
        return cardClass[ num ].Detail.Name;
    }

    /// <summary>
    /// Gets the number.
    /// </summary>
    /// <returns>The number.</returns>
    /// <param name="serial">Serial.</param>
    public static int GetNum( long serial ) {
        // Returns -1 when the serial is not in the working list; callers such as SetTeamInfo check
        // for -1.
        CardClass card = Find( serial );
        int ret = -1;
        if ( card == null ) {
            if ( serial > 0 ) Debug.Log( "CardClass not found by serial : " + serial );
            return ret;
        }
        if ( cardClass.Contains( card ) ) {
            ret = cardClass.IndexOf( card );
        }
        else {
            if ( serial > 0 ) Debug.Log ( "GetNum not found by serial : " + serial );
        }
        return ret;
    }

    /// <summary>
    /// Gets the sell price.
    /// </summary>
    /// <returns>The sell price.</returns>
    /// <param name="num">Number.</param>
    public static string GetSellPrice( int num ) {
        long serial = GetSerial( num );
        int price = GetSellPrice( serial );
        // Formats the price with comma separators for display.
        return Text.CommaText( price );
    }
    
    /// <summary>
    /// Gets the sell price.
    /// </summary>
    /// <returns>The sell price.</returns>
    /// <param name="serial">Serial.</param>
    public static int GetSellPrice( long serial ) {
		int price = Calc.CalcSellCards( new List<long>(){ serial } );
        return price;
    }
    
    /// <summary>
    /// Gets the sell price.
    /// </summary>
    /// <returns>The sell price.</returns>
    /// <param name="serials">Serials.</param>
    public static int GetSellPrice( List<long> serials ) {
        int price = Calc.CalcSellCards( serials );
        return price;
    }


    /// <summary>
    /// Resets the team info.
    /// </summary>
    public static void ResetTeamInfo() {
        foreach ( CardClass card in cardClass ) {
            card.IsTeam = 0;
        }
    }

    /// <summary>
    /// Sets the team info.
    /// </summary>
    public static void SetTeamInfo() {
        // All team flags are cleared first, so a card no longer in the team list loses its flag;
        // serials missing from the working list are skipped.
        List<long> serials = TeamCache.GetSerialList();
        ResetTeamInfo();
        foreach ( long serial in serials ) {
            int num = GetNum( serial );
            if ( num != -1 ) cardClass[ num ].IsTeam = 1;
        }
    }

    /// <summary>
    /// Gets the active card read-only.
    /// </summary>
    /// <returns>The active card read only.</returns>
    public static CardClass GetOldCard() {
        return oldCardClass;
    }
    
    /// <summary>
    /// Gets the level detail.
    /// </summary>
    /// <returns>The level detail.</returns>
    /// <param name="serial">Serial.</param>
    public static Hashtable getExpDetail( long serial ) {
        Hashtable ret = new Hashtable();
        int num = GetNum( serial );
        // A serial not in the list gives num -1, and GetCardLevel(-1) throws.
        int lv = GetCardLevel( num );
        int getExp = Calc.CalcExtraExp( serial , lv );
        int nowExp = Calc.CalcLvupExp( serial , lv );
        int nextExp = Calc.CalcLvupExp( serial, lv + 1);
        // Experience still needed for the next level; for example with nowExp 200, nextExp 320 and
        // getExp 80 it is 40.
        int leftExp = nextExp - nowExp - getExp;
        int ratio = 0;
        if ( nextExp - nowExp != 0 ) {
			// Percentage progress through the current level, truncated; with getExp 80 over a span
			// of 120 it is 66. A zero span leaves it at 0.
			ratio = (int)((float)(getExp*100)/(float)(nextExp - nowExp));
        }
        ret.Add( "nowLevelExp", nowExp );
        ret.Add( "nextLevelExp", nextExp );
        ret.Add( "extraExp", getExp );
        ret.Add( "leftExp", leftExp );
        ret.Add( "ratio", ratio );
        return ret;
    }

    /// <summary>
    /// Gets the sp turn.
    /// </summary>
    /// <returns>The sp turn.</returns>
    /// <param name="levelTurnMin">Level turn minimum.</param>
    /// <param name="levelTurnMax">Level turn max.</param>
    /// <param name="specialAttackLevel">Special attack level.</param>
    /// <param name="specialAttackLevelMax">Special attack level max.</param>
    public static int GetSpTurn( int levelTurnMin, int levelTurnMax, int specialAttackLevel, int specialAttackLevelMax ) {
        // 現在の必殺技を必要なターン数を求める。
        int levelDifference = levelTurnMin - levelTurnMax; // レベルの差
        // A maximum of 0 returns 0 turns and keeps the division below from dividing by zero.
        if ( specialAttackLevelMax == 0 ) {
            return 0;
        }
        if ( specialAttackLevel > specialAttackLevelMax ) {
            specialAttackLevel = specialAttackLevelMax;
        }
        // Levels at or below 1 use the minimum-level turn count, and levels at or above the
        // maximum use the maximum-level turn count.
        if ( specialAttackLevel <= 1 ) {
            return levelTurnMin;
        }
        if ( specialAttackLevel >= specialAttackLevelMax ) {
            return levelTurnMax;
        }

        int levelActual = specialAttackLevelMax - specialAttackLevel; // レベル変動値
        int requireTrunActual = 0; // 発動に必要なターン数

        if ( specialAttackLevelMax != 0 ) {
            // Linear interpolation with integer division: with turns 10 at minimum, 4 at maximum,
            // level 3 of 5, the result is 4 + 6 × 2 / 5 = 6.
            requireTrunActual = levelTurnMax + levelDifference * levelActual / specialAttackLevelMax;
        }
        return requireTrunActual;
    }

    /// <summary>
    /// Finds the style no1.
    /// </summary>
    /// <returns>The style1 no.</returns>
    /// <param name="style1No">Style1 no.</param>
    public static List<CardClass> FindStyleNo1( int style1No ) {

        // Returns a new list that holds the same card objects, so changes to the cards show up in
        // the cache.
        List<CardClass> styleCardList = new List<CardClass>();
        foreach( CardClass card in cardClass ) {
			if (card.Style1No == style1No)
				{
				styleCardList.Add (card);
				}
		}
		return styleCardList;
    }

    /// <summary>
    /// Finds the style no2.
    /// </summary>
    /// <returns>The style2 no.</returns>
    /// <param name="style2No">Style2 no.</param>
    public static List<CardClass> FindStyleNo2( int style2No ) {
        
        List<CardClass> styleCardList = new List<CardClass>();
        foreach( CardClass card in cardClass ) {
			if (card.Style2No == style2No  )
			{
                styleCardList.Add (card);
			}
            
        }
		return styleCardList;
    }

    public static void SetIsNew(int num,int state)
    {
        // Changes only the in-memory card; the stored NEW flags are not updated.
        cardClass[num].IsNew = state;
    }
}
