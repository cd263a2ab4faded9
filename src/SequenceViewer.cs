using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 連続表示
/// Shows its child pages one at a time: the first on start, the next on each Next. After the last
/// page onFinish is invoked and the viewer hides.
/// </summary>
public class SequenceViewer : MonoBehaviour
{
	public UnityEvent onFinish = new UnityEvent();

	private int index = -1;

	void Start()
	{
		if (this.index < 0) {
			this.show(0);
		}
	}

	/// <summary>
	/// 次のページへ
	/// </summary>
	public void Next()
	{
		this.show(this.index + 1);
	}

	private void show(int _index)
	{
		this.index = _index;
		int count = this.transform.childCount;
		for (int i = 0; i < count; ++i) {
			this.transform.GetChild(i).gameObject.SetActive(i == _index);
		}
		if (_index >= count) {
			this.onFinish.Invoke();
			this.gameObject.SetActive(false);
		}
	}
}
