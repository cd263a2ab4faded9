/*
 * Holds one chain definition from master data: a name, a damage multiplier, a buff group number,
 * an activation rate and a minimum count. Set fills the fields, the get-only properties expose
 * them, and Clone copies all six into a new object.
 */
using System;
using System.Collections.Generic;

public class ChainDetail : DetailBase {
    string name = string.Empty;//名前
    int chainNo = 0;//チェインＮｏ
    float damageRate = 0;//DMG係数
    /// <summary>
    /// This has the same name and type as the group field in ChainBuffDetail.
    /// </summary>
    int chainBuffGroupNo = 0;
    float activeRate = 0;
    /// <summary>
    /// This is an int count, unlike activeRate just above it, which is a float.
    /// </summary>
    int activeMinCnt = 0;

    //プロパティここから始まる
    public int ChainNo {
        get { return chainNo; }
    }
    public string Name {
        get { return name; }        
    }
    public float DamageRate {
        get { return damageRate; }        
    }
    public int ChainBuffGroupNo {
        get { return chainBuffGroupNo; }        
    }
    public float ActiveRate {
        get { return activeRate; }        
    }
    public int ActiveMinCnt {
        get { return activeMinCnt; }        
    }

    ////////////////////
    // 生成

    /// <summary>
    /// 引数なし
    /// </summary>
    public ChainDetail() {
    }

    /// <summary>
    /// マスターデータを引数にオブジェクト生成
    /// </summary>
    /// <param name="_param">マスターデータ</param>
    public ChainDetail(Dictionary<string, System.Object> _param) {
        // Every field keeps its default, 0 or an empty string, unless Set assigns it.
        Set(_param);
    }


    /// <summary>
    /// 複製（プロパティに代入している場合は、つど複製させて渡すようにすること）
    /// </summary>
    /// <returns>複製オブジェクト</returns>
    public override DetailBase Clone() {
        // The name string is copied by reference, which shares no mutable state because strings
        // are immutable.
        return new ChainDetail() {
            chainNo = this.chainNo,
            name = this.name,
            damageRate = this.damageRate,
            chainBuffGroupNo = this.chainBuffGroupNo,
            activeRate = this.activeRate,
            activeMinCnt = this.activeMinCnt
        };
    }
}
