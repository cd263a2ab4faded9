/*
 * Read-only quest row of 28 values covering costs, experience, rank points, four challenge slots,
 * three reward group numbers, demo and story numbers, and display settings. The row is passed to
 * Set on construction, read through the getters and duplicated by Clone. The class holds these
 * numbers only and performs no lookup, calculation or validation with them.
 */
using System.Collections.Generic;
public class QuestDetail : DetailBase
{
  private int questNo = 0;	//!< クエストNo
  private string name = string.Empty;	//!< 名称
  private int questCreateType = 0;	//!< クエスト生成ルール
  private int episodeNo = 0;	//!< エピソードNo
  private int questKind = 0;	//!< クエストカテゴリ
  private int questType = 0;	//!< クエスト種類
  private int continueType = 0;	//!< コンティニュー区分
  private int questLevel = 0;	//!< クエストレベル
  /// <summary>
  /// vit and consumeItemCnt are plain ints with no bound applied here, so a zero or negative value
  /// reaches callers unchanged.
  /// </summary>
  private int vit = 0;	//!< 消費VIT
  private int consumeItemNo = 0;	//!< 消費アイテムNo
  private int consumeItemCnt = 0;	//!< 消費アイテム数
  private int playerExp = 0;	//!< 獲得ユーザー経験値
  private int cardExp = 0;	//!< 獲得カード経験値
  /// <summary>
  /// famePt and famePtFirst are stored side by side. This class returns both and picks neither, so
  /// the reader must choose which one applies.
  /// </summary>
  private int famePt = 0;	//!< ユーザーランクポイント値
  private int famePtFirst = 0;	//!< ユーザーランクポイント値(初回クリア時)
  /// <summary>
  /// The four challenge slots are separate fields, not a collection, so code has to read
  /// Challenge1No through Challenge4No one by one. Adding a fifth slot means adding a field, a
  /// getter and a Clone line.
  /// </summary>
  private int challenge1No = 0;	//!< チャレンジ1No
  private int challenge2No = 0;	//!< チャレンジ2No
  private int challenge3No = 0;	//!< チャレンジ3No
  private int challenge4No = 0;	//!< チャレンジ4No
  /// <summary>
  /// The three reward group numbers (first clear, normal clear, clear without continue) are
  /// independent fields, and nothing here merges or prioritises them.
  /// </summary>
  private int questFirstRewardGroupNo = 0;	//!< 初回クリア報酬枠グループNo
  private int questRewardGroupNo = 0;	//!< クリア報酬枠グループNo
  private int beforeDemoNo = 0;	//!< 任意戦前デモNo
  private int afterDemoNo = 0;	//!< 任意戦後クリアデモNo
  private int storyNo = 0;	//!< 初回クリア時に遷移するストーリーNo
  private int notContinueRewardGroupNo = 0;	//!< コンティニューせずクリア枠グループNo
  private int backgroundImageNo = 0;	//!< 背景画像No
  private int stageEffectType = 0;	//!< ステージエフェクトタイプ
  private string info = string.Empty;	//!< クエスト情報

  public QuestDetail() { }

  public QuestDetail(Dictionary<string, object> _param) { Set(_param); }

  /// <summary>クローン作成</summary> 
  public override DetailBase Clone()
  { 
    // Copies all 28 fields in declaration order, which makes a missing line easy to spot when a
    // field is added. Any field left out would appear in clones as 0 or string.Empty.
    return new QuestDetail()
    {
      questNo = this.questNo,
      name = this.name,
      questCreateType = this.questCreateType,
      episodeNo = this.episodeNo,
      questKind = this.questKind,
      questType = this.questType,
      continueType = this.continueType,
      questLevel = this.questLevel,
      vit = this.vit,
      consumeItemNo = this.consumeItemNo,
      consumeItemCnt = this.consumeItemCnt,
      playerExp = this.playerExp,
      cardExp = this.cardExp,
      famePt = this.famePt,
      famePtFirst = this.famePtFirst,
      challenge1No = this.challenge1No,
      challenge2No = this.challenge2No,
      challenge3No = this.challenge3No,
      challenge4No = this.challenge4No,
      questFirstRewardGroupNo = this.questFirstRewardGroupNo,
      questRewardGroupNo = this.questRewardGroupNo,
      beforeDemoNo = this.beforeDemoNo,
      afterDemoNo = this.afterDemoNo,
      storyNo = this.storyNo,
      notContinueRewardGroupNo = this.notContinueRewardGroupNo,
      backgroundImageNo = this.backgroundImageNo,
      stageEffectType = this.stageEffectType,
      info = this.info
    };
  }

  /// <summary>
  /// Getter-only properties; nothing outside the class can change a value once the instance is
  /// built.
  /// </summary>
  public int QuestNo { get { return this.questNo; } }
  public string Name { get { return this.name; } }
  public int QuestCreateType { get { return this.questCreateType; } }
  public int EpisodeNo { get { return this.episodeNo; } }
  public int QuestKind { get { return this.questKind; } }
  public int QuestType { get { return this.questType; } }
  public int ContinueType { get { return this.continueType; } }
  public int QuestLevel { get { return this.questLevel; } }
  public int Vit { get { return this.vit; } }
  public int ConsumeItemNo { get { return this.consumeItemNo; } }
  public int ConsumeItemCnt { get { return this.consumeItemCnt; } }
  public int PlayerExp { get { return this.playerExp; } }
  public int CardExp { get { return this.cardExp; } }
  public int FamePt { get { return this.famePt; } }
  public int FamePtFirst { get { return this.famePtFirst; } }
  public int Challenge1No { get { return this.challenge1No; } }
  public int Challenge2No { get { return this.challenge2No; } }
  public int Challenge3No { get { return this.challenge3No; } }
  public int Challenge4No { get { return this.challenge4No; } }
  public int QuestFirstRewardGroupNo { get { return this.questFirstRewardGroupNo; } }
  public int QuestRewardGroupNo { get { return this.questRewardGroupNo; } }
  public int BeforeDemoNo { get { return this.beforeDemoNo; } }
  public int AfterDemoNo { get { return this.afterDemoNo; } }
  public int StoryNo { get { return this.storyNo; } }
  public int NotContinueRewardGroupNo { get { return this.notContinueRewardGroupNo; } }
  public int BackgroundImageNo { get { return this.backgroundImageNo; } }
  public int StageEffectType { get { return this.stageEffectType; } }
  public string Info { get { return this.info; } }
}
