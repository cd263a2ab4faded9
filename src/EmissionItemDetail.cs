/*
 * Pairs an emission item number with an item number, a card level and two style selection numbers.
 * Set fills it from master data, and Clone copies the five fields.
 */
using System;
using System.Collections.Generic;

public class EmissionItemDetail : DetailBase {
    int emissionItemNo = 0;
    int itemNo = 0;//商品番号
    int cardLevel = 0;//カードレベル
    /// <summary>
    /// The two style selection slots are separate ints, and neither is derived from the other.
    /// </summary>
    int styleSelectNo1 = 0;
    int styleSelectNo2 = 0;

    public int EmissionItemNo {
        get { return emissionItemNo; }
    }
    public int ItemNo {
        get { return itemNo; }        
    }
    public int CardLevel {
        get { return cardLevel; }        
    }
    public int StyleSelectNo1 {
        get { return styleSelectNo1; }        
    }
    public int StyleSelectNo2 {
        get { return styleSelectNo2; }        
    }

    ////////////////////
    // 生成

    /// <summary>
    /// 引数なし
    /// </summary>
    public EmissionItemDetail() {
    }

    /// <summary>
    /// マスターデータを引数にオブジェクト生成
    /// </summary>
    /// <param name="_param">マスターデータ</param>
    public EmissionItemDetail(Dictionary<string, System.Object> _param) {
        // No field is assigned here, and every value comes from Set or stays 0.
        Set(_param);
    }


    /// <summary>
    /// 複製（プロパティに代入している場合は、つど複製させて渡すようにすること）
    /// </summary>
    /// <returns>複製オブジェクト</returns>
    public override DetailBase Clone() {
        // All five fields are ints, so the copy is independent.
        return new EmissionItemDetail() {
            emissionItemNo = this.emissionItemNo,
            itemNo = this.itemNo,
            cardLevel = this.cardLevel,
            styleSelectNo1 = this.styleSelectNo1,
            styleSelectNo2 = this.styleSelectNo2
        };
    }
}
