using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One story-replay row, unlocked by the quest number in unlockQuestNo.
/// </summary>
public class LibraryDemoDetail : DetailBase
{
	public LibraryDemoDetail () {}
	public LibraryDemoDetail (Dictionary<string, object> _param) {
		Set(_param);
	}

	/// <summary>
	/// Copies all six fields; a new field must be added here as well.
	/// </summary>
	public override DetailBase Clone()
	{
		return new LibraryDemoDetail ()
		{
			libraryDemoNo = libraryDemoNo,
			subTitle = subTitle,
			mainTitle = mainTitle,
			playGroup = playGroup,
			series = series,
			unlockQuestNo = unlockQuestNo
		};
	}
	public int			LibraryDemoNo			{ get { return libraryDemoNo; } }
	public string		SubTitle				{ get { return subTitle; } }
	public string		MainTitle				{ get { return mainTitle; } }
	public int			PlayGroup				{ get { return playGroup; } }
	public int			Series					{ get { return series; } }
	public int			UnlockQuestNo			{ get { return unlockQuestNo; } }
	
	private	int		libraryDemoNo					= 0 ;  //館イベント番号
	private string		subTitle						= string.Empty ;  //サブタイトル
	private string		mainTitle						= string.Empty ;  //メインタイトル
	private	int		playGroup						= 0 ;  //プレイグループ番号
	private	int		series							= 0 ;  //シリーズ
	private	int		unlockQuestNo					= 0 ;  //解除クエスト番号
}
