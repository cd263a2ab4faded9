/*
 * Stores one growth-table row: a rarity number, a growth number and a card level, together with a
 * growth rate and the experience needed for the next level. Set fills it from a master-data
 * dictionary, and Clone copies all five fields into a new instance.
 */
using System;
using System.Collections.Generic;

public class CardGrowthDetail : DetailBase {
    int rareNo = 0;// レア区分
    int growthNo = 0;// 成長係数
    int cardLevel = 0;// カードレベル
    /// <summary>
    /// This is a float, while the other four fields are ints.
    /// </summary>
    float growthRate = 0;// 成長率
    int levelExp = 0;// 次のレベルまでに必要な経験値

    public int RareNo {
        get { return rareNo; }        
    }
    public int GrowthNo {
        get { return growthNo; }        
    }
    public int CardLevel {
        get { return cardLevel; }        
    }
    public float GrowthRate {
        get { return growthRate; }        
    }
    public int LevelExp {
        get { return levelExp; }        
    }

    ////////////////////
    // 生成

    /// <summary>
    /// 引数なし
    /// </summary>
    public CardGrowthDetail() {
    }

    /// <summary>
    /// マスターデータを引数にオブジェクト生成
    /// </summary>
    /// <param name="_param">マスターデータ</param>
    public CardGrowthDetail(Dictionary<string, System.Object> _param) {
        // No field is assigned here, and any field Set does not touch stays 0.
        Set(_param);
    }


    /// <summary>
    /// 複製（プロパティに代入している場合は、つど複製させて渡すようにすること）
    /// </summary>
    /// <returns>複製オブジェクト</returns>
    public override DetailBase Clone() {
        // Every field is a value type, so the copy is fully independent of the source.
        return new CardGrowthDetail() {
            rareNo = this.rareNo,
            growthNo = this.growthNo,
            cardLevel = this.cardLevel,
            growthRate = this.growthRate,
            levelExp = this.levelExp
        };
    }
}
