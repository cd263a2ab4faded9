/*
 * Holds one gacha listing from master data: a title, a start and end time, a banner and text, two
 * draw options each with a number, a count, a limit and an item cost, and four pickup slots each
 * with a background, card number, image path and battle background. Set fills the fields from a
 * dictionary, and the get-only properties expose them. Clone copies all thirty-two fields into a
 * new instance.
 */
using System;
using System.Collections.Generic;

public class GachaDetailDetail : DetailBase {
    int gachaDetailNo = 0;// ガチャ詳細番号
    string gachaTitle = string.Empty;// ガチャタイトル
    /// <summary>
    /// These two dates have no initializer, so before Set they hold default(DateTime), which equals
    /// DateTime.MinValue. This class never compares the start with the end.
    /// </summary>
    DateTime beginDate;// 開始日時
    DateTime endDate;// 終了日時
    string bannerPath = string.Empty;// バナー画像パス
    string freetext = string.Empty;// ガチャ説明文
    /// <summary>
    /// Options 1 and 2 are parallel groups of five fields. For example, gachaDo1UseitemNo and
    /// gachaDo1UseitemCnt together give the cost item of option 1 and its count.
    /// </summary>
    int gachaDo1No = 0;// ガチャ種類1No
    int gachaDo1Cnt = 0;// ガチャ種類1実施回数
    /// <summary>
    /// The limit is stored beside the count, and nothing here tracks how often an option has been
    /// used.
    /// </summary>
    int gachaDo1LimitCnt = 0;// ガチャ種類1実施制限回数
    int gachaDo1UseitemNo = 0;// ガチャ種類1実施費用アイテム
    int gachaDo1UseitemCnt = 0;// ガチャ種類1実施費用アイテム数
    int gachaDo2No = 0;// ガチャ種類2No
    int gachaDo2Cnt = 0;// ガチャ種類2実施回数
    int gachaDo2LimitCnt = 0;// ガチャ種類2実施制限回数
    int gachaDo2UseitemNo = 0;// ガチャ種類2実施費用アイテム
    int gachaDo2UseitemCnt = 0;// ガチャ種類2実施費用アイテム数
    /// <summary>
    /// Each pickup slot has four fields keyed by the digit in their names. For example, slot 3 is
    /// pickup3Bg, pickup3Cardno, pickup3Path and pickup3Battle.
    /// </summary>
    string pickup1Bg = string.Empty;// ガチャ絵1背景
    /// <summary>
    /// The card number is an int, while the other three fields of each slot are strings.
    /// </summary>
    int pickup1Cardno = 0;// ガチャ絵1カードNo
    string pickup1Path = string.Empty;// ガチャ絵1パス
    string pickup1Battle = string.Empty;// ガチャ絵1極戦背景
    string pickup2Bg = string.Empty;// ガチャ絵2背景
    int pickup2Cardno = 0;// ガチャ絵2カードNo
    string pickup2Path = string.Empty;// ガチャ絵2パス
    string pickup2Battle = string.Empty;// ガチャ絵2極戦背景
    string pickup3Bg = string.Empty;// ガチャ絵3背景
    int pickup3Cardno = 0;// ガチャ絵3カードNo
    string pickup3Path = string.Empty;// ガチャ絵3パス
    string pickup3Battle = string.Empty;// ガチャ絵3極戦背景
    string pickup4Bg = string.Empty;// ガチャ絵4背景
    int pickup4Cardno = 0;// ガチャ絵4カードNo
    string pickup4Path = string.Empty;// ガチャ絵4パス
    string pickup4Battle = string.Empty;// ガチャ絵4極戦背景


    public int GachaDetailNo {
        get { return gachaDetailNo; }        
    }
    public string GachaTitle {
        get { return gachaTitle; }        
    }
    /// <summary>
    /// DateTime is returned by value, so callers cannot change the stored start time through it.
    /// </summary>
    public DateTime BeginDate {
        get { return beginDate; }        
    }
    public DateTime EndDate {
        get { return endDate; }        
    }
    public string BannerPath {
        get { return bannerPath; }        
    }
    public string Freetext {
        get { return freetext; }        
    }
    public int GachaDo1No {
        get { return gachaDo1No; }        
    }
    public int GachaDo1Cnt {
        get { return gachaDo1Cnt; }        
    }
    public int GachaDo1LimitCnt {
        get { return gachaDo1LimitCnt; }        
    }
    public int GachaDo1UseitemNo {
        get { return gachaDo1UseitemNo; }        
    }
    public int GachaDo1UseitemCnt {
        get { return gachaDo1UseitemCnt; }        
    }
    public int GachaDo2No {
        get { return gachaDo2No; }        
    }
    public int GachaDo2Cnt {
        get { return gachaDo2Cnt; }        
    }
    public int GachaDo2LimitCnt {
        get { return gachaDo2LimitCnt; }        
    }
    public int GachaDo2UseitemNo {
        get { return gachaDo2UseitemNo; }        
    }
    public int GachaDo2UseitemCnt {
        get { return gachaDo2UseitemCnt; }        
    }
    public string Pickup1Bg {
        get { return pickup1Bg; }        
    }
    public int Pickup1Cardno {
        get { return pickup1Cardno; }        
    }
    public string Pickup1Path {
        get { return pickup1Path; }        
    }
    public string Pickup1Battle {
        get { return pickup1Battle; }        
    }
    public string Pickup2Bg {
        get { return pickup2Bg; }        
    }
    public int Pickup2Cardno {
        get { return pickup2Cardno; }        
    }
    public string Pickup2Path {
        get { return pickup2Path; }        
    }
    public string Pickup2Battle {
        get { return pickup2Battle; }        
    }
    public string Pickup3Bg {
        get { return pickup3Bg; }        
    }
    public int Pickup3Cardno {
        get { return pickup3Cardno; }        
    }
    public string Pickup3Path {
        get { return pickup3Path; }        
    }
    public string Pickup3Battle {
        get { return pickup3Battle; }        
    }
    public string Pickup4Bg {
        get { return pickup4Bg; }        
    }
    public int Pickup4Cardno {
        get { return pickup4Cardno; }        
    }
    public string Pickup4Path {
        get { return pickup4Path; }        
    }
    public string Pickup4Battle {
        get { return pickup4Battle; }        
    }

    ////////////////////
    // 生成

    /// <summary>
    /// 引数なし
    /// </summary>
    public GachaDetailDetail() {
    }

    /// <summary>
    /// マスターデータを引数にオブジェクト生成
    /// </summary>
    /// <param name="_param">マスターデータ</param>
    public GachaDetailDetail(Dictionary<string, System.Object> _param) {
        // Fields Set leaves alone keep 0, an empty string or the default DateTime.
        Set(_param);
    }


    /// <summary>
    /// 複製（プロパティに代入している場合は、つど複製させて渡すようにすること）
    /// </summary>
    /// <returns>複製オブジェクト</returns>
    public override DetailBase Clone() {
        // Strings are immutable and DateTime is a value type, so the clone is independent of the
        // source. A field omitted from this list would come back as its default.
        return new GachaDetailDetail() {
            gachaDetailNo = this.gachaDetailNo,
            gachaTitle = this.gachaTitle,
            beginDate = this.beginDate,
            endDate = this.endDate,
            bannerPath = this.bannerPath,
            freetext = this.freetext,
            gachaDo1No = this.gachaDo1No,
            gachaDo1Cnt = this.gachaDo1Cnt,
            gachaDo1LimitCnt = this.gachaDo1LimitCnt,
            gachaDo1UseitemNo = this.gachaDo1UseitemNo,
            gachaDo1UseitemCnt = this.gachaDo1UseitemCnt,
            gachaDo2No = this.gachaDo2No,
            gachaDo2Cnt = this.gachaDo2Cnt,
            gachaDo2LimitCnt = this.gachaDo2LimitCnt,
            gachaDo2UseitemNo = this.gachaDo2UseitemNo,
            gachaDo2UseitemCnt = this.gachaDo2UseitemCnt,
            pickup1Bg = this.pickup1Bg,
            pickup1Cardno = this.pickup1Cardno,
            pickup1Path = this.pickup1Path,
            pickup1Battle = this.pickup1Battle,
            pickup2Bg = this.pickup2Bg,
            pickup2Cardno = this.pickup2Cardno,
            pickup2Path = this.pickup2Path,
            pickup2Battle = this.pickup2Battle,
            pickup3Bg = this.pickup3Bg,
            pickup3Cardno = this.pickup3Cardno,
            pickup3Path = this.pickup3Path,
            pickup3Battle = this.pickup3Battle,
            pickup4Bg = this.pickup4Bg,
            pickup4Cardno = this.pickup4Cardno,
            pickup4Path = this.pickup4Path,
            pickup4Battle = this.pickup4Battle
        };
    }
}
