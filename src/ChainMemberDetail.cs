/*
 * One member entry of a chain: the member's own number, the chain number it belongs to, and an
 * item, character, force and group number. Set fills it from master data, and Clone copies the six
 * int fields.
 */
using System;
using System.Collections.Generic;

public class ChainMemberDetail : DetailBase {
    int chainMemberNo = 0;
    /// <summary>
    /// This matches ChainDetail's chainNo in name and type.
    /// </summary>
    int chainNo = 0;
    /// <summary>
    /// itemNo, charaNo, forceNo and groupNo use the same names and types as fields in CardDetail.
    /// </summary>
    int itemNo = 0;
    int charaNo = 0;
    int forceNo = 0;
    int groupNo = 0;

    public int ChainMemberNo {
        get { return chainMemberNo; }        
    }
    public int ChainNo {
        get { return chainNo; }        
    }
    public int ItemNo {
        get { return itemNo; }        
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

    ////////////////////
    // 生成

    /// <summary>
    /// 引数なし
    /// </summary>
    public ChainMemberDetail() {
    }

    /// <summary>
    /// マスターデータを引数にオブジェクト生成
    /// </summary>
    /// <param name="_param">マスターデータ</param>
    public ChainMemberDetail(Dictionary<string, System.Object> _param) {
        // No field is assigned here, and each stays 0 unless Set sets it.
        Set(_param);
    }


    /// <summary>
    /// 複製（プロパティに代入している場合は、つど複製させて渡すようにすること）
    /// </summary>
    /// <returns>複製オブジェクト</returns>
    public override DetailBase Clone() {
        // Every field is an int, so the copy is independent of the original.
        return new ChainMemberDetail() {
            chainMemberNo = this.chainMemberNo,
            chainNo = this.chainNo,
            itemNo = this.itemNo,
            charaNo = this.charaNo,
            forceNo = this.forceNo,
            groupNo = this.groupNo
        };
    }
}
