/*
 * One force attribute row with a number, a name and a description. Set fills it, and Clone copies
 * the three fields.
 */
using System;
using System.Collections.Generic;

public class ForceAttributeDetail : DetailBase {
    /// <summary>
    /// ForceDetail has a field with the same name and type.
    /// </summary>
    int forceAttributeNo = 0;// 勢力属性番号
    string name = string.Empty;// 勢力属性名
    string info = string.Empty;// 説明

    public int ForceAttributeNo {
        get { return forceAttributeNo; }        
    }
    public string Name {
        get { return name; }        
    }
    public string Info {
        get { return info; }        
    }

    ////////////////////
    // 生成

    /// <summary>
    /// 引数なし
    /// </summary>
    public ForceAttributeDetail() {
    }

    /// <summary>
    /// マスターデータを引数にオブジェクト生成
    /// </summary>
    /// <param name="_param">マスターデータ</param>
    public ForceAttributeDetail(Dictionary<string, System.Object> _param) {
        // Fields not set by Set keep 0 or an empty string.
        Set(_param);
    }


    /// <summary>
    /// 複製（プロパティに代入している場合は、つど複製させて渡すようにすること）
    /// </summary>
    /// <returns>複製オブジェクト</returns>
    public override DetailBase Clone() {
        // The int and the two immutable strings are copied, so the clone shares no mutable state.
        return new ForceAttributeDetail() {
            forceAttributeNo = this.forceAttributeNo,
            name = this.name,
            info = this.info
        };
    }
}
