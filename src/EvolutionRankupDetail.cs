/*
 * Maps a character style number to the next style number, both read from master data by Set, and
 * Clone copies the two ints.
 */
using System;
using System.Collections.Generic;

public class EvolutionRankupDetail : DetailBase {
    /// <summary>
    /// Both fields use the same number kind as CharaStyleDetail's charaStyleNo.
    /// </summary>
    int charaStyleNo = 0;
    int nextCharaStyleNo = 0;

    public int CharaStyleNo {
        get { return charaStyleNo; }        
    }
    public int NextCharaStyleNo {
        get { return nextCharaStyleNo; }        
    }

    ////////////////////
    // 生成

    /// <summary>
    /// 引数なし
    /// </summary>
    public EvolutionRankupDetail() {
    }

    /// <summary>
    /// マスターデータを引数にオブジェクト生成
    /// </summary>
    /// <param name="_param">マスターデータ</param>
    public EvolutionRankupDetail(Dictionary<string, System.Object> _param) {
        // Both fields stay 0 unless Set assigns them.
        Set(_param);
    }


    /// <summary>
    /// 複製（プロパティに代入している場合は、つど複製させて渡すようにすること）
    /// </summary>
    /// <returns>複製オブジェクト</returns>
    public override DetailBase Clone() {
        // Both fields are ints, so the copy is independent.
        return new EvolutionRankupDetail() {
            charaStyleNo = this.charaStyleNo,
            nextCharaStyleNo = this.nextCharaStyleNo
        };
    }
}
