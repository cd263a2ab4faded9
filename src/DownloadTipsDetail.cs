/*
 * Holds a single emission item number taken from master data by Set, and Clone copies it into a
 * new instance.
 */
using System;
using System.Collections.Generic;

public class DownloadTipsDetail : DetailBase {
    /// <summary>
    /// EmissionItemDetail and DropDetail have a field with the same name and type.
    /// </summary>
    int emissionItemNo = 0;


    public int EmissionItemNo {
        get { return emissionItemNo; }        
    }

    ////////////////////
    // 生成

    /// <summary>
    /// 引数なし
    /// </summary>
    public DownloadTipsDetail() {
    }

    /// <summary>
    /// マスターデータを引数にオブジェクト生成
    /// </summary>
    /// <param name="_param">マスターデータ</param>
    public DownloadTipsDetail(Dictionary<string, System.Object> _param) {
        Set(_param);
    }


    /// <summary>
    /// 複製（プロパティに代入している場合は、つど複製させて渡すようにすること）
    /// </summary>
    /// <returns>複製オブジェクト</returns>
    public override DetailBase Clone() {
        return new DownloadTipsDetail() {
            emissionItemNo = this.emissionItemNo,
        };
    }
}
