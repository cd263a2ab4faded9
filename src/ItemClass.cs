/*
 * Holds an owned item's number and count; the master detail is looked up in the ItemEntity table
 * on first access and cached.
 */
using PRIROVEL.Engine;

/// <summary>
/// 所持アイテム
/// </summary>
public class ItemClass
{
	public int ItemNo;
	public int ItemCnt;

	private ItemDetail detail;

	/// <summary>
	/// アイテムのマスタ情報(無ければnull)
	/// </summary>
	public ItemDetail Detail
	{
		get
		{
			// While no detail has been found, each get tries the lookup again; once found, the
			// detail is kept.
			if (this.detail == null && SingletonBehaviour<Master>.Instance != null)
			{
				ItemEntity entity = SingletonBehaviour<Master>.Instance.FindEntity<ItemEntity>();
				if (entity != null)
				{
					this.detail = entity.Find(this.ItemNo);
				}
			}
			return this.detail;
		}
	}

	public ItemClass(int itemNo, int itemCnt)
	{
		this.ItemNo = itemNo;
		this.ItemCnt = itemCnt;
	}
}
