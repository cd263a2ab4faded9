/*
 * Holds one card's master-data row as read-only values: min/max HP, attack and recovery,
 * limit-break values, attack references, image names, a release date, experience, price and level
 * cap. A master-data dictionary is handed to Set at construction, and after that the private
 * fields can only be read through the get-only properties, so outside code cannot change an
 * instance. Clone builds a new instance by copying each field in an object initializer, which can
 * reach the private fields because it runs inside the class. Every field is an int, float, string
 * or DateTime, so a copy shares nothing mutable with its source.
 */
using System;
using System.Collections.Generic;

public class CardDetail : DetailBase {
    int itemNo = 0;//商品番号
    string name = string.Empty;//名前
    /// <summary>
    /// nickName is a separate field with its own property, and nothing in this class derives it
    /// from name.
    /// </summary>
    string nickName = string.Empty;
    int displayType = 0;//表示形式
    int listType = 0;//リスト区分
    int sortNo = 0;//ソート番号
    int displaySortNo = 0;//表示ソート番号
    int rareNo = 0;//レア区分
    int charaNo = 0;//キャラクタ
    int forceNo = 0;//勢力
    int groupNo = 0;//グループ
    int growthNo = 0;//成長係数
    /// <summary>
    /// The min and max pairs for HP, attack and recovery are kept exactly as supplied, and this
    /// class enforces no ordering between them.
    /// </summary>
    int hpMin = 0;//HPmin
    int hpMax = 0;//HPmax
    int attackMin = 0;//攻撃min
    int attackMax = 0;//攻撃max
    int recoverMin = 0;
    int recoverMax = 0;
    /// <summary>
    /// The six limit-break fields form two sets, a rise value and a max for each of attack, HP and
    /// recovery. They are independent fields, and none is computed from another.
    /// </summary>
    int limitbreakAttackRiseValue = 0;//限界突破パラメータ
    int limitbreakHpRiseValue = 0;
    int limitbreakRecoverRiseValue = 0;
    int limitbreakAttackMax = 0;
    int limitbreakHpMax = 0;
    int limitbreakRecoverMax = 0;
    //カード特性
    int attackNo1 = 0;
    int attackNo2 = 0;
    int specialAttackNo = 0;//必殺技
    string imageBaseName = string.Empty;//イメージ名
    string dssBaseName = string.Empty;
    /// <summary>
    /// new DateTime() yields DateTime.MinValue, so a card whose date is never assigned reports that
    /// minimum value; a DateTime cannot be null.
    /// </summary>
    DateTime releaseDate = new DateTime();
    int baseExp = 0;//基礎経験値
    int basePrice = 0;//売却価格
    /// <summary>
    /// This is the card's only float field. Every other number is an int.
    /// </summary>
    float styleExpUprate = 0;//スタイル経験値基本
    int cardLevelMax = 0;//カードLv最大値
    string info = string.Empty;//説明
    int vcardType = 0;//vcard区分

    //プロパティここから始まる
    public int ItemNo {
        get { return itemNo; }
    }
    public string Name {
        get { return name; }        
    }
    public string NickName {
        get { return nickName; }        
    }
    public int DisplayType {
        get { return displayType; }        
    }
    public int ListType {
        get { return listType; }        
    }
    public int SortNo {
        get { return sortNo; }        
    }
    public int DisplaySortNo {
        get { return displaySortNo; }        
    }
    public int RareNo {
        get { return rareNo; }        
    }
    public int CharaNo {
        get { return charaNo; }        
    }
    public int ForceNo {
        get { return forceNo; }        
    }
    public int GroupNo {
        get { return groupNo; }        
    }
    public int GrowthNo {
        get { return growthNo; }        
    }
    public int HpMin {
        get { return hpMin; }        
    }
    public int HpMax {
        get { return hpMax; }        
    }
    public int AttackMin {
        get { return attackMin; }        
    }
    public int AttackMax {
        get { return attackMax; }        
    }
    public int RecoverMin {
        get { return recoverMin; }        
    }
    public int RecoverMax {
        get { return recoverMax; }        
    }
    public int LimitbreakAttackRiseValue {
        get { return limitbreakAttackRiseValue; }        
    }
    public int LimitbreakHpRiseValue {
        get { return limitbreakHpRiseValue; }        
    }
    public int LimitbreakRecoverRiseValue {
        get { return limitbreakRecoverRiseValue; }        
    }
    public int LimitbreakAttackMax {
        get { return limitbreakAttackMax; }        
    }
    public int LimitbreakHpMax {
        get { return limitbreakHpMax; }        
    }
    public int LimitbreakRecoverMax {
        get { return limitbreakRecoverMax; }        
    }
    public int AttackNo1 {
        get { return attackNo1; }        
    }
    public int AttackNo2 {
        get { return attackNo2; }        
    }
    public int SpecialAttackNo {
        get { return specialAttackNo; }        
    }
    public int BaseExp {
        get { return baseExp; }        
    }
    public int BasePrice {
        get { return basePrice; }        
    }
    /// <summary>
    /// This is returned as a float, unlike every other numeric property of the card.
    /// </summary>
    public float StyleExpUprate {
        get { return styleExpUprate; }        
    }
    public int CardLevelMax {
        get { return cardLevelMax; }        
    }
    public int VcardType {
        get { return vcardType; }        
    }
    public string ImageBaseName {
        get { return imageBaseName; }        
    }
    public string DssBaseName {
        get { return dssBaseName; }        
    }
    /// <summary>
    /// DateTime is a value type, so a caller gets its own copy and cannot change the stored date
    /// through it.
    /// </summary>
    public DateTime ReleaseDate {
        get { return releaseDate; }        
    }
    public string Info {
        get { return info; }        
    }

    ////////////////////
    // 生成

    /// <summary>
    /// 引数なし
    /// </summary>
    public CardDetail() {
    }

    /// <summary>
    /// マスターデータを引数にオブジェクト生成
    /// </summary>
    /// <param name="_param">マスターデータ</param>
    public CardDetail(Dictionary<string, System.Object> _param) {
        // The constructor assigns no field itself, and any value other than a default comes from
        // Set with this dictionary. A field that Set leaves untouched keeps its initializer value,
        // which is 0, an empty string or DateTime.MinValue.
        Set(_param);
    }


    /// <summary>
    /// 複製（プロパティに代入している場合は、つど複製させて渡すようにすること）
    /// </summary>
    /// <returns>複製オブジェクト</returns>
    public override DetailBase Clone() {
        // The empty constructor runs first and applies the field defaults, and then the
        // initializer overwrites each field with this instance's value. A field added to the class
        // but left out of this list would come back as its default in every clone, so this list
        // has to grow with the field list.
        return new CardDetail() {
            itemNo = this.itemNo,
            name = this.name,
            nickName = this.nickName,
            displayType = this.displayType,
            listType = this.listType,
            sortNo = this.sortNo,
            displaySortNo = this.displaySortNo,
            rareNo = this.rareNo,
            charaNo = this.charaNo,
            forceNo = this.forceNo,
            groupNo = this.groupNo,
            growthNo = this.growthNo,
            hpMin = this.hpMin,
            hpMax = this.hpMax,
            attackMin = this.attackMin,
            attackMax = this.attackMax,
            recoverMin = this.recoverMin,
            recoverMax = this.recoverMax,
            limitbreakAttackRiseValue = this.limitbreakAttackRiseValue,
            limitbreakHpRiseValue = this.limitbreakHpRiseValue,
            limitbreakRecoverRiseValue = this.limitbreakRecoverRiseValue,
            limitbreakAttackMax = this.limitbreakAttackMax,
            limitbreakHpMax = this.limitbreakHpMax,
            limitbreakRecoverMax = this.limitbreakRecoverMax,
            attackNo1 = this.attackNo1,
            attackNo2 = this.attackNo2,
            specialAttackNo = this.specialAttackNo,
            baseExp = this.baseExp,
            basePrice = this.basePrice,
            styleExpUprate = this.styleExpUprate,
            cardLevelMax = this.cardLevelMax,
            vcardType = this.vcardType,
            imageBaseName = this.imageBaseName,
            dssBaseName = this.dssBaseName,
            releaseDate = this.releaseDate,
            info = this.info
        };
    }
}
