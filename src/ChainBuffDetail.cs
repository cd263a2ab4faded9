/*
 * Describes one chain buff from master data: its type, whether it targets self or enemy, one
 * target or all, up to three force and three group filters, success and release rates, a
 * direction, an effect value and a turn count. The values come in through Set with a master-data
 * dictionary and are exposed only by get-only properties. Clone copies each of the sixteen fields
 * into a new instance, so copies can be handed out without sharing state with the original.
 */
using System;
using System.Collections.Generic;

public class ChainBuffDetail : DetailBase {
    /// <summary>
    /// This is this row's own number. chainBuffGroupNo on the next line is a separate value.
    /// </summary>
    int chainBuffNo = 0;
    /// <summary>
    /// ChainDetail has a field with the same name and type, chainBuffGroupNo.
    /// </summary>
    int chainBuffGroupNo = 0;

    ///<summary>バフのタイプ</summary>
    int buffTypeNo = 0;

    ///<summary>バフ対象 0：自分　1：敵</summary>
    int effectTarget = 0;

    ///<summary>効果範囲 0：単体　1：全体</summary>
    int effectRange = 0;

    ///<summary>効果勢力１</summary>
    int effectForceNo1 = 0;
    ///<summary>効果勢力２</summary>
    int effectForceNo2 = 0;
    ///<summary>効果勢力３</summary>
    int effectForceNo3 = 0;

    ///<summary>効果グループ１</summary>
    int effectGroupNo1 = 0;
    ///<summary>効果グループ２</summary>
    int effectGroupNo2 = 0;
    ///<summary>効果グループ３</summary>
    int effectGroupNo3 = 0;

    ///<summary>発生率</summary>
    float successRate = 0;

    ///<summary>解除率</summary>
    float releseRate = 0;

    ///<summary>効果向き 0：固定　1：ステアップ　2：ステダウン</summary>
    float effectVector = 0;

    ///<summary>効果値パラメータ１（倍率を入れる）</summary>
    float effectValue1 = 0;
    ///<summary>効果ターン数</summary>
    int effectTurn = 0;

    //プロパティここから始まる
    public int ChainBuffNo {
        get { return chainBuffNo; }
    }
    public int ChainBuffGroupNo {
        get { return chainBuffGroupNo; }        
    }
    public int BuffTypeNo {
        get { return buffTypeNo; }        
    }
    public int EffectTarget {
        get { return effectTarget; }        
    }
    public int EffectRange {
        get { return effectRange; }        
    }
    public int EffectForceNo1 {
        get { return effectForceNo1; }        
    }
    public int EffectForceNo2 {
        get { return effectForceNo2; }        
    }
    public int EffectForceNo3 {
        get { return effectForceNo3; }        
    }
    public int EffectGroupNo1 {
        get { return effectGroupNo1; }        
    }
    public int EffectGroupNo2 {
        get { return effectGroupNo2; }        
    }
    public int EffectGroupNo3 {
        get { return effectGroupNo3; }        
    }
    /// <summary>
    /// Both rates are floats, and this class does not fix whether they are fractions or
    /// percentages.
    /// </summary>
    public float SuccessRate {
        get { return successRate; }        
    }
    /// <summary>
    /// The property keeps the field's spelling, ReleseRate, and callers read it by that exact name.
    /// </summary>
    public float ReleseRate {
        get { return releseRate; }        
    }
    public float EffectVector {
        get { return effectVector; }        
    }
    public float EffectValue1 {
        get { return effectValue1; }        
    }
    /// <summary>
    /// The turn count is an int, unlike the float rate and value fields above it.
    /// </summary>
    public int EffectTurn {
        get { return effectTurn; }        
    }

    ////////////////////
    // 生成

    /// <summary>
    /// 引数なし
    /// </summary>
    public ChainBuffDetail() {
    }

    /// <summary>
    /// マスターデータを引数にオブジェクト生成
    /// </summary>
    /// <param name="_param">マスターデータ</param>
    public ChainBuffDetail(Dictionary<string, System.Object> _param) {
        // The constructor sets nothing itself, and any field Set leaves alone keeps its initial 0.
        Set(_param);
    }


    /// <summary>
    /// 複製（プロパティに代入している場合は、つど複製させて渡すようにすること）
    /// </summary>
    /// <returns>複製オブジェクト</returns>
    public override DetailBase Clone() {
        // All sixteen fields are ints or floats, so the clone is fully independent. A field
        // missing from this list would read 0 in the copy.
        return new ChainBuffDetail() {
            chainBuffNo = this.chainBuffNo,
            chainBuffGroupNo = this.chainBuffGroupNo,
            buffTypeNo = this.buffTypeNo,
            effectTarget = this.effectTarget,
            effectRange = this.effectRange,
            effectForceNo1 = this.effectForceNo1,
            effectForceNo2 = this.effectForceNo2,
            effectForceNo3 = this.effectForceNo3,
            effectGroupNo1 = this.effectGroupNo1,
            effectGroupNo2 = this.effectGroupNo2,
            effectGroupNo3 = this.effectGroupNo3,
            successRate = this.successRate,
            releseRate = this.releseRate,
            effectVector = this.effectVector,
            effectValue1 = this.effectValue1,
            effectTurn = this.effectTurn
        };
    }
}
