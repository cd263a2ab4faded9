/*
 * Holds one enemy's master-data values: HP and attack as single numbers, references to attacks and
 * a special attack, several int flags, resistance, drop and AI group numbers, and a description.
 * Set fills the fields from a dictionary, and the get-only properties expose them unchanged. Clone
 * copies all nineteen fields into a new object.
 */
using System;
using System.Collections.Generic;

public class EnemyDetail : DetailBase {
    int enemyNo = 0;
    string name = string.Empty;
    int itemNo = 0;
    /// <summary>
    /// Unlike CardDetail, an enemy has one HP value and one attack value instead of min/max pairs.
    /// </summary>
    int hp = 0;
    int attack = 0;
    //カード特性
    int attackNo1 = 0;
    int attackNo2 = 0;
    int specialAttackNo = 0;
    int specialAttackLevel = 0;
    int animationType = 0;
    /// <summary>
    /// isBoss is an int rather than a bool, so callers compare it as a number.
    /// </summary>
    int isBoss = 0;
    int resistGroupNo = 0;
    int damageTension = 0;
    /// <summary>
    /// This is the only float among the enemy's numeric fields.
    /// </summary>
    float recoverItemRate = 0;
    /// <summary>
    /// useChain and useSpecialAttack are also ints, not bools.
    /// </summary>
    int useChain = 0;
    int useSpecialAttack = 0;
    /// <summary>
    /// This has the same name and type as DropDetail's dropGroupNo.
    /// </summary>
    int dropGroupNo = 0;
    int aiGroupNo = 0;
    string info = string.Empty;

    public int  EnemyNo {
        get { return enemyNo; }
    }
    public string Name {
        get { return name; }        
    }
    public int ItemNo {
        get { return itemNo; }        
    }
    public int  Hp {
        get { return hp; }        
    }
    public int  Attack {
        get { return attack; }        
    }
    public int  AttackNo1 {
        get { return attackNo1; }        
    }
    public int  AttackNo2 {
        get { return attackNo2; }        
    }
    public int  SpecialAttackNo {
        get { return specialAttackNo; }        
    }
    public int  SpecialAttackLevel {
        get { return specialAttackLevel; }        
    }
    public int  AnimationType {
        get { return animationType; }        
    }
    /// <summary>
    /// This returns the stored int as is, not a bool.
    /// </summary>
    public int  IsBoss {
        get { return isBoss; }        
    }
    public int  ResistGroupNo {
        get { return resistGroupNo; }        
    }
    public int  DamageTension {
        get { return damageTension; }        
    }
    public float  RecoverItemRate {
        get { return recoverItemRate; }        
    }
    public int  UseChain {
        get { return useChain; }        
    }
    public int  UseSpecialAttack {
        get { return useSpecialAttack; }        
    }
    public int  DropGroupNo {
        get { return dropGroupNo; }        
    }
    public int  AiGroupNo {
        get { return aiGroupNo; }        
    }
    public string Info {
        get { return info; }        
    }

    ////////////////////
    // 生成

    /// <summary>
    /// 引数なし
    /// </summary>
    public EnemyDetail() {
    }

    /// <summary>
    /// マスターデータを引数にオブジェクト生成
    /// </summary>
    /// <param name="_param">マスターデータ</param>
    public EnemyDetail(Dictionary<string, System.Object> _param) {
        // Fields Set does not assign keep 0, 0f or an empty string.
        Set(_param);
    }


    /// <summary>
    /// 複製（プロパティに代入している場合は、つど複製させて渡すようにすること）
    /// </summary>
    /// <returns>複製オブジェクト</returns>
    public override DetailBase Clone() {
        // Every field is a value type or an immutable string, so the clone is independent. A field
        // left out of this list would reset to its default in the copy.
        return new EnemyDetail() {
            enemyNo = this.enemyNo,
            name = this.name,
            itemNo = this.itemNo,
            hp = this.hp,
            attack = this.attack,
            attackNo1 = this.attackNo1,
            attackNo2 = this.attackNo2,
            specialAttackNo = this.specialAttackNo,
            specialAttackLevel = this.specialAttackLevel,
            animationType = this.animationType,
            isBoss = this.isBoss,
            resistGroupNo = this.resistGroupNo,
            damageTension = this.damageTension,
            recoverItemRate = this.recoverItemRate,
            useChain = this.useChain,
            useSpecialAttack = this.useSpecialAttack,
            dropGroupNo = this.dropGroupNo,
            aiGroupNo = this.aiGroupNo,
            info = this.info
        };
    }
}
