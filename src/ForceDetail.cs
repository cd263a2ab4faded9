/*
 * One force row: a number, a display name, an attribute number, a sort number and a description.
 * Set loads it from master data, and Clone copies the five fields.
 */
using System;
using System.Collections.Generic;

public class ForceDetail : DetailBase {
    int forceNo = 0;// 勢力番号
    string name = string.Empty;// 表示名称
    int forceAttributeNo = 0;// 勢力属性
    int sortNo = 0;// ソート番号
    string info = string.Empty;// 説明

    public int ForceNo {
        get { return forceNo; }        
    }
    public string Name {
        get { return name; }        
    }
    public int ForceAttributeNo {
        get { return forceAttributeNo; }        
    }
    /// <summary>
    /// This class stores the sort number but does no sorting itself.
    /// </summary>
    public int SortNo {
        get { return sortNo; }        
    }
    public string Info {
        get { return info; }        
    }

    ////////////////////
    // 生成

    /// <summary>
    /// 引数なし
    /// </summary>
    public ForceDetail() {
    }

    /// <summary>
    /// マスターデータを引数にオブジェクト生成
    /// </summary>
    /// <param name="_param">マスターデータ</param>
    public ForceDetail(Dictionary<string, System.Object> _param) {
        // Nothing is assigned here beyond what Set provides.
        Set(_param);
    }


    /// <summary>
    /// 複製（プロパティに代入している場合は、つど複製させて渡すようにすること）
    /// </summary>
    /// <returns>複製オブジェクト</returns>
    public override DetailBase Clone() {
        // Each field is copied, so a later change to one copy cannot affect the other.
        return new ForceDetail() {
            forceNo = this.forceNo,
            name = this.name,
            forceAttributeNo = this.forceAttributeNo,
            sortNo = this.sortNo,
            info = this.info
        };
    }
}
