/*
 * Describes what evolving an item requires: up to five material item numbers, each with a count in
 * the matching slot, a zeni cost, and the next emission item number. Set fills it from master
 * data, and Clone copies all thirteen fields.
 */
using System;
using System.Collections.Generic;

public class EvolutionDetail : DetailBase {
    int itemNo = 0;//商品番号
    /// <summary>
    /// This uses the same number kind as the emissionItemNo fields in EmissionItemDetail,
    /// DropDetail and DownloadTipsDetail.
    /// </summary>
    int nextEmissionItemNo = 0;//次商品ファイルNo
    /// <summary>
    /// Numbers and counts pair by slot; for example, evolutionItemNo2 goes with evolutionItemCnt2.
    /// A slot Set never fills keeps 0 in both fields.
    /// </summary>
    int evolutionItemNo1 = 0;//アイテム
    int evolutionItemNo2 = 0;//アイテム
    int evolutionItemNo3 = 0;//アイテム
    int evolutionItemNo4 = 0;//アイテム
    int evolutionItemNo5 = 0;//アイテム
    int evolutionItemCnt1 = 0;//アイテム
    int evolutionItemCnt2 = 0;//アイテム
    int evolutionItemCnt3 = 0;//アイテム
    int evolutionItemCnt4 = 0;//アイテム
    int evolutionItemCnt5 = 0;//アイテム
    int zeni = 0;//ゼニー

    public int ItemNo {
        get { return itemNo; }        
    }
    public int NextEmissionItemNo {
        get { return nextEmissionItemNo; }        
    }
    public int EvolutionItemNo1 {
        get { return evolutionItemNo1; }        
    }
    public int EvolutionItemNo2 {
        get { return evolutionItemNo2; }        
    }
    public int EvolutionItemNo3 {
        get { return evolutionItemNo3; }        
    }
    public int EvolutionItemNo4 {
        get { return evolutionItemNo4; }        
    }
    public int EvolutionItemNo5 {
        get { return evolutionItemNo5; }        
    }
    public int EvolutionItemCnt1 {
        get { return evolutionItemCnt1; }        
    }
    public int EvolutionItemCnt2 {
        get { return evolutionItemCnt2; }        
    }
    public int EvolutionItemCnt3 {
        get { return evolutionItemCnt3; }        
    }
    public int EvolutionItemCnt4 {
        get { return evolutionItemCnt4; }        
    }
    public int EvolutionItemCnt5 {
        get { return evolutionItemCnt5; }        
    }
    public int Zeni {
        get { return zeni; }        
    }

    ////////////////////
    // 生成

    /// <summary>
    /// 引数なし
    /// </summary>
    public EvolutionDetail() {
    }

    /// <summary>
    /// マスターデータを引数にオブジェクト生成
    /// </summary>
    /// <param name="_param">マスターデータ</param>
    public EvolutionDetail(Dictionary<string, System.Object> _param) {
        // Each field stays 0 unless Set assigns it.
        Set(_param);
    }


    /// <summary>
    /// 複製（プロパティに代入している場合は、つど複製させて渡すようにすること）
    /// </summary>
    /// <returns>複製オブジェクト</returns>
    public override DetailBase Clone() {
        // Each assignment names its field, so the slot pairs stay matched in the copy.
        return new EvolutionDetail() {
            itemNo = this.itemNo,
            nextEmissionItemNo = this.nextEmissionItemNo,
            evolutionItemNo1 = this.evolutionItemNo1,
            evolutionItemNo2 = this.evolutionItemNo2,
            evolutionItemNo3 = this.evolutionItemNo3,
            evolutionItemNo4 = this.evolutionItemNo4,
            evolutionItemNo5 = this.evolutionItemNo5,
            evolutionItemCnt1 = this.evolutionItemCnt1,
            evolutionItemCnt2 = this.evolutionItemCnt2,
            evolutionItemCnt3 = this.evolutionItemCnt3,
            evolutionItemCnt4 = this.evolutionItemCnt4,
            evolutionItemCnt5 = this.evolutionItemCnt5,
            zeni = this.zeni
        };
    }
}
