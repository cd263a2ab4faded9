/*
 * One drop row: a drop number, the drop group it belongs to, the emission item it yields, a count
 * and a weight. Set fills it, and Clone copies each field.
 */
using System;
using System.Collections.Generic;

public class DropDetail : DetailBase {
    int dropNo = 0;
    /// <summary>
    /// EnemyDetail has a dropGroupNo field of the same name and type.
    /// </summary>
    int dropGroupNo = 0;
    int emissionItemNo = 0;
    int dropCnt = 0;
    /// <summary>
    /// The weight is a plain int for this single row, and this class does not relate it to other
    /// rows in the group.
    /// </summary>
    int dropWeight = 0;

    public int DropNo {
        get { return dropNo; }        
    }
    public int DropGroupNo {
        get { return dropGroupNo; }        
    }
    public int EmissionItemNo {
        get { return emissionItemNo; }        
    }
    public int DropCnt {
        get { return dropCnt; }        
    }
    public int DropWeight {
        get { return dropWeight; }        
    }

    ////////////////////
    // 生成

    /// <summary>
    /// 引数なし
    /// </summary>
    public DropDetail() {
    }

    /// <summary>
    /// マスターデータを引数にオブジェクト生成
    /// </summary>
    /// <param name="_param">マスターデータ</param>
    public DropDetail(Dictionary<string, System.Object> _param) {
        // Each field stays 0 unless Set assigns it.
        Set(_param);
    }


    /// <summary>
    /// 複製（プロパティに代入している場合は、つど複製させて渡すようにすること）
    /// </summary>
    /// <returns>複製オブジェクト</returns>
    public override DetailBase Clone() {
        return new DropDetail() {
            dropNo = this.dropNo,
            dropGroupNo = this.dropGroupNo,
            emissionItemNo = this.emissionItemNo,
            dropCnt = this.dropCnt,
            dropWeight = this.dropWeight
        };
    }
}
