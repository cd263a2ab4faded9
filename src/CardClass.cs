/*
 * Models one owned card: its serial, stats, limit-break values, two style slots and a reference to
 * its card master detail. Identity is the serial alone, so equality, hashing and list lookups
 * ignore every other field. Several sums are derived from the stat fields on each read, and some
 * of them, the image name and many Get keys read Detail and need it set. Get and Set give
 * case-insensitive string-keyed access, where Get covers card and master fields and Set only a
 * writable subset.
 */
using System;

public class CardClass : IEquatable<CardClass> {
	// カードシリアル
	long cardSerial;
	public long CardSerial
	{
		get { return cardSerial; }
		set { cardSerial = value; }
	}
	
	// カードNo.
	int itemNo;
	public int ItemNo
	{
		get { return itemNo; }
		set { itemNo = value; }
	}
	
	// カードレベル
	int cardLevel;
	public int CardLevel
	{
		get { return cardLevel; }
		set { cardLevel = value; }
	}
	
	// 経験値
	int exp;
	public int Exp
	{
		get { return exp; }
		set { exp = value; }
	}
	
	// ロック
	int isLock;
	public int IsLock
	{
		get { return isLock; }
		set { isLock = value; }
	}
	
	// 攻撃力
	int atk;
	public int Atk
	{
		get { return atk; }
		set { atk = value; }
	}
	
	// 体力力
	int hp;
	public int Hp
	{
		get { return hp; }
		set { hp = value; }
	}
	
	// 回復力
	int recover;
	public int Recover
	{
		get { return recover; }
		set { recover = value; }
	}
	
	// 限界突破体力
	int limitBreakHp;
	public int LimitBreakHp
	{
		get { return limitBreakHp; }
		set { limitBreakHp = value; }
	}
	
	// 限界突破攻撃力
	int limitBreakAtk;
	public int LimitBreakAtk
	{
		get { return limitBreakAtk; }
		set { limitBreakAtk = value; }
	}
	
	// 限界突破回復力
	int limitBreakRecover;
	public int LimitBreakRecover
	{
		get { return limitBreakRecover; }
		set { limitBreakRecover = value; }
	}
	
	// 限界突破ボーナス
	public int LimitBreakPotential
	{
		// Sum of attack and HP limit-break values; limitBreakAtk 30 and limitBreakHp 20 give 50.
		// The setter drops its value, so assigning this property changes nothing.
		get { return limitBreakAtk + limitBreakHp; }
		set { value = 0; }
	}
	
	public int LimitBreakTotal
	{
		// Adds the recover limit break as well: with 30, 20 and 10 the total is 60.
		get { return limitBreakAtk + limitBreakHp + limitBreakRecover; }
		set { value = 0; }
	}
	
	// 必殺
	int specialAttackLevel;
	public int SpecialAttackLevel
	{
		get { return specialAttackLevel; }
		set { specialAttackLevel = value; }
	}
	
	// 生成日時
	string createDate;
	public string CreateDate
	{
		get { return createDate; }
		set { createDate = value; }
	}
	
	// 管理番号
	long createNum;
	public long CreateNum
	{
		get { return createNum; }
		set { createNum = value; }
	}
	
	// 所持コイン
	int price;
	public int Price
	{
		get { return price; }
		set { price = value; }
	}
	
	// 新着
	int isNew;
	public int IsNew
	{
		get { return isNew; }
		set { isNew = value; }
	}
	
	// チーム編成
	int isTeam;
	public int IsTeam
	{
		get { return isTeam; }
		set { isTeam = value; }
	}
	
	// スタイル1 No.
	int style1No;
	public int Style1No
	{
		get { return style1No; }
		set { style1No = value; }
	}
	
	// スタイル1 Level
	int style1Level;
	public int Style1Lv
	{
		get { return style1Level; }
		set { style1Level = value; }
	}
	
	// スタイル1 経験値
	int style1Exp;
	public int Style1Exp
	{
		get { return style1Exp; }
		set { style1Exp = value; }
	}
	
	// スタイル1 ボーナス経験値
	int style1ExpBonus;
	public int Style1ExpBonus
	{
		get { return style1ExpBonus; }
		set { style1ExpBonus = value; }
	}
	
	// スタイル2 No.
	int style2No;
	public int Style2No
	{
		get { return style2No; }
		set { style2No = value; }
	}
	
	// スタイル2 Level
	int style2Level;
	public int Style2Lv
	{
		get { return style2Level; }
		set { style2Level = value; }
	}
	
	// スタイル2 経験値
	int style2Exp;
	public int Style2Exp
	{
		get { return style2Exp; }
		set { style2Exp = value; }
	}
	
	// スタイル2 ボーナス経験値
	int style2ExpBonus;
	public int Style2ExpBonus
	{
		get { return style2ExpBonus; }
		set { style2ExpBonus = value; }
	}

	// 潜在ボーナス(HPと攻撃力のみ)
	string potential;
	public int Potential
	{
		// Uses base HP and attack only: hp 1200 and atk 800 give 2000.
		get { return hp + atk; }
		set { value = 0; }
	}

	public int SortPotential
	{
		// Adds both limit breaks to that, so the same card with 30 and 20 sorts at 2050.
		get { return hp + atk + limitBreakAtk + limitBreakHp; }
		set { value = 0; }
	}

	// 潜在UPを含めない最大ポテンシャル
	string maxPotential;
	public int MaxPotential
	{
		// Reads four maxima from Detail, so a card with no master detail throws
		// NullReferenceException here.
		get { return Detail.HpMax + Detail.AttackMax + Detail.LimitbreakHpMax + Detail.LimitbreakAttackMax;}
		set { value = 0; }
	}
	
	// 画像の識別IDを取得
	string img;
	public string Img
	{
		// Built from Detail on every read, an image base name abc gives abc_; like MaxPotential it
		// needs Detail to be set.
		get { return imgeFormat(); }
		set { value = null; }
	}
	
	// カードマスター詳細
	CardDetail detail;
	public CardDetail Detail
	{
		get { return detail; }
		set { detail = value; }
	}

	// コピーコンストラクタ（浅いコピー）
	public CardClass(CardClass source)
	{
		// Fields are copied value by value while Detail is shared by reference; assignments to
		// derived properties have no effect because their setters drop the value.
		this.CardSerial               = source.CardSerial;
		this.ItemNo                   = source.ItemNo;
		this.CardLevel                = source.CardLevel;
		this.Exp                      = source.Exp;
		this.IsLock                   = source.IsLock;
		this.Atk                      = source.Atk;
		this.Hp                       = source.Hp;
		this.Recover                  = source.Recover;
		this.LimitBreakHp             = source.LimitBreakHp;
		this.LimitBreakAtk            = source.LimitBreakAtk;
		this.LimitBreakRecover        = source.LimitBreakRecover;
		this.LimitBreakPotential      = source.LimitBreakPotential;
		this.LimitBreakTotal          = source.LimitBreakTotal;
		this.SpecialAttackLevel       = source.SpecialAttackLevel;
		this.CreateDate               = source.CreateDate;
		this.CreateNum                = source.CreateNum;
		this.Price                    = source.Price;
		this.IsNew                    = source.IsNew;
		this.IsTeam                   = source.IsTeam;
		this.Style1No                 = source.Style1No;
		this.Style1Lv                 = source.Style1Lv;
		this.Style1Exp                = source.Style1Exp;
		this.Style1ExpBonus           = source.Style1ExpBonus;
		this.Style2No                 = source.Style2No;
		this.Style2Lv                 = source.Style2Lv;
		this.Style2Exp                = source.Style2Exp;
		this.Style2ExpBonus           = source.Style2ExpBonus;
		this.Potential                = source.Potential;
		// MaxPotential and Img dereference Detail, so they are read only when the source has one.
		this.MaxPotential             = source.Detail != null ? source.MaxPotential : 0;
		this.Img                      = source.Detail != null ? source.Img : null;
		this.Detail = source.Detail;
	}
	
	// コンストラクタ
	public CardClass(long serial)
	{
		this.CardSerial = serial;
	}
	
	// 画像識別IDを取得
	string imgeFormat()
	{
		return Detail.ImageBaseName + "_";
	}
	
	// 照合
	public bool Equals(CardClass card)
	{
		// Only the serial is compared, and the argument must not be null.
		return this.CardSerial.Equals(card.CardSerial);
	}
	
	// 照合
	public override bool Equals(object obj)
	{
		if (obj == null)
			return false;
		
		// Null and non-card objects compare unequal before the typed overload runs.
		CardClass cardObj = obj as CardClass;
		if (cardObj == null)
			return false;
		else
			return Equals(cardObj);
	}
	
	// ハッシュ値を返す
	public override int GetHashCode()
	{
		// The hash uses the serial alone, matching equality so hash sets and dictionaries stay
		// consistent.
		return CardSerial.GetHashCode();
	}
	
	// 値を照合
	public string Get( string key )
	{
		// Lower-casing makes keys case-insensitive, so CardSerial and cardserial read the same
		// value; a null key throws here.
		key = key.ToLower();
		
		string ret = string.Empty;
		switch( key )
		{
		case "cardserial":
			ret = CardSerial.ToString();
			break;
		case "itemno":
			ret = ItemNo.ToString();
			break;
		case "cardlevel":
			ret = CardLevel.ToString();
			break;
		case "exp":
			ret = Exp.ToString();
			break;
		case "islock":
			ret = IsLock.ToString();
			break;
		case "atk":
			ret = Atk.ToString();
			break;
		case "hp":
			ret = Hp.ToString();
			break;
		case "recover":
			ret = Recover.ToString();
			break;
		case "limitbreakhp":
			ret = LimitBreakHp.ToString();
			break;
		case "limitbreakatk":
			ret = LimitBreakAtk.ToString();
			break;
		case "limitbreakrecover":
			ret = LimitBreakRecover.ToString();
			break;
		case "limitbreakpotential":
			ret = LimitBreakPotential.ToString();
			break;
		case "limitbreaktotal":
			ret = LimitBreakTotal.ToString();
			break;
		case "specialattacklevel":
			ret = SpecialAttackLevel.ToString();
			break;
		case "createdate":
			// CreateDate is a string, so a card with no creation date throws here instead of
			// returning empty.
			ret = CreateDate.ToString();
			break;
		case "createnum":
			ret = CreateNum.ToString();
			break;
		case "price":
			ret = Price.ToString();
			break;
		case "isnew":
			ret = IsNew.ToString();
			break;
		case "isteam":
			ret = IsTeam.ToString();
			break;
		case "potential":
			ret = Potential.ToString();
			break;
		case "maxpotential":
			ret = MaxPotential.ToString();
			break;
		case "style1no":
			ret = Style1No.ToString();
			break;
		case "style1lv":
			ret = Style1Lv.ToString();
			break;
		case "style1exp":
			ret = Style1Exp.ToString();
			break;
		case "style1expbonus":
			ret = Style1ExpBonus.ToString();
			break;
		case "style2no":
			ret = Style2No.ToString();
			break;
		case "style2lv":
			ret = Style2Lv.ToString();
			break;
		case "style2exp":
			ret = Style2Exp.ToString();
			break;
		case "style2expbonus":
			ret = Style2ExpBonus.ToString();
			break;
		// From here on values come from Detail, so these keys require master detail to be set.
		case "attackmax":
			ret = Detail.AttackMax.ToString();
			break;
		case "attackmin":
			ret = Detail.AttackMin.ToString();
			break;
		case "attackno1":
			ret = Detail.AttackNo1.ToString();
			break;
		case "attackno2":
			ret = Detail.AttackNo2.ToString();
			break;
		case "baseexp":
			ret = Detail.BaseExp.ToString();
			break;
		case "baseprice":
			ret = Detail.BasePrice.ToString();
			break;
		case "cardlevelmax":
			ret = Detail.CardLevelMax.ToString();
			break;
		case "charano":
			ret = Detail.CharaNo.ToString();
			break;
		case "displaytype":
			ret = Detail.DisplayType.ToString();
			break;
		case "dssname":
			ret = Detail.DssBaseName.ToString();
			break;
		case "forceno":
			ret = Detail.ForceNo.ToString();
			break;
		case "groupno":
			ret = Detail.GroupNo.ToString();
			break;
		case "growthno":
			ret = Detail.GrowthNo.ToString();
			break;
		case "hpmax":
			ret = Detail.HpMax.ToString();
			break;
		case "hpmin":
			ret = Detail.HpMin.ToString();
			break;
		case "info":
			ret = Detail.Info.ToString();
			break;
		case "limitbreakattackmax":
			ret = Detail.LimitbreakAttackMax.ToString();
			break;
		case "limitbreakattackrisevalue":
			ret = Detail.LimitbreakAttackRiseValue.ToString();
			break;
		case "limitbreakhpmax":
			ret = Detail.LimitbreakHpMax.ToString();
			break;
		case "limitbreakhprisevalue":
			ret = Detail.LimitbreakHpRiseValue.ToString();
			break;
		case "listtype":
			ret = Detail.ListType.ToString();
			break;
		case "name":
			ret = Detail.Name.ToString();
			break;
		case "rareno":
			ret = Detail.RareNo.ToString();
			break;
		case "apecialattackno":
			ret = Detail.SpecialAttackNo.ToString();
			break;
		case "styleexpuprate":
			ret = Detail.StyleExpUprate.ToString();
			break;
		// Unknown keys log a warning and return an empty string.
		default:
			UnityEngine.Debug.LogWarning("Key [" + key   + " ] is not found.");
			ret = String.Empty;
			break;
		}
		return ret;
	}
	
	// 値を設定
	public bool Set( string key, string value )
	{
		// Only stat, flag and price keys are writable; serial, item number, creation data, styles,
		// derived values and master fields reach the default branch.
		key = key.ToLower();
		
		switch( key )
		{
		case "cardlevel":
			// int.Parse throws FormatException on non-numeric text and OverflowException outside
			// the int range; Set with HP and 1500 stores 1500 and returns true.
			CardLevel = int.Parse( value );
			break;
		case "exp":
			Exp = int.Parse( value );
			break;
		case "islock":
			IsLock = int.Parse( value );
			break;
		case "atk":
			Atk = int.Parse( value );
			break;
		case "hp":
			Hp = int.Parse( value );
			break;
		case "recover":
			Recover = int.Parse( value );
			break;
		case "limitbreakatk":
			LimitBreakAtk = int.Parse( value );
			break;
		case "limitbreakhp":
			LimitBreakHp = int.Parse( value );
			break;
		case "limitbreakrecover":
			LimitBreakRecover = int.Parse( value );
			break;
		case "specialattacklevel":
			SpecialAttackLevel = int.Parse( value );
			break;
		case "isnew":
			IsNew = int.Parse( value );
			break;
		case "isteam":
			IsTeam = int.Parse( value );
			break;
		case "price":
			Price = int.Parse( value );
			break;
		// Unhandled keys, such as itemno, log a warning and return false without changing the
		// card.
		default:
			UnityEngine.Debug.LogWarning("Key [" + key   + " ] is not found.");
			return false;
		}
		return true;
	}
}
