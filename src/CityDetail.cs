/*
 * One city row with a number, a name and a map file name. Set fills it, and Clone copies the three
 * fields.
 */
using System;
using System.Collections.Generic;

public class CityDetail : DetailBase {
    int cityNo = 0;
    string name = string.Empty;
    string mapDssName = string.Empty;

    public int CityNo {
        get { return cityNo; }
    }
    public string Name {
        get { return name; }        
    }
    public string MapDssName {
        get { return mapDssName; }        
    }

    ////////////////////
    // 生成

    /// <summary>
    /// 引数なし
    /// </summary>
    public CityDetail() {
    }

    /// <summary>
    /// マスターデータを引数にオブジェクト生成
    /// </summary>
    /// <param name="_param">マスターデータ</param>
    public CityDetail(Dictionary<string, System.Object> _param) {
        // Nothing is assigned here beyond what Set does.
        Set(_param);
    }


    /// <summary>
    /// 複製（プロパティに代入している場合は、つど複製させて渡すようにすること）
    /// </summary>
    /// <returns>複製オブジェクト</returns>
    public override DetailBase Clone() {
        // The trailing comma after the last assignment is legal in a C# object initializer.
        return new CityDetail() {
            cityNo = this.cityNo,
            name = this.name,
            mapDssName = this.mapDssName,
        };
    }
}
