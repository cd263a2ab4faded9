/*
 * Singleton holding the app version and the connection environment; both are serialized, so scene
 * data can replace these defaults.
 */
using UnityEngine;
using PRIROVEL.Engine;

/// <summary>
/// アプリケーションのバージョンと接続環境。
/// </summary>
public class ApplicationInfomation : SingletonBehaviour<ApplicationInfomation>
{
	[SerializeField]
	private string applicationVersion = "1.0.0";

	[SerializeField]
	private GameEnvironment environment = new GameEnvironment();

	public string ApplicationVersion
	{
		get { return this.applicationVersion; }
		set { this.applicationVersion = value; }
	}

	public GameEnvironment Environment
	{
		get { return this.environment; }
		// Replaces the whole object; a reference taken earlier still points to the old one.
		set { this.environment = value; }
	}
}
