using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using PRIROVEL.Engine;
using Xunit;

public class StartTests
{
	[Fact]
	public void TitleLoadedThroughSceneManagerRunsItsStart()
	{
		EngineHost.Reset();
		DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
		while (!Directory.Exists(Path.Combine(dir.FullName, "src", "Resources"))) dir = dir.Parent;
		EngineHost.ResourcesPath = Path.Combine(dir.FullName, "src", "Resources");
		EngineHost.DataPath = Path.Combine(Path.GetTempPath(), "prirovel_start_tests");
		UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Canvas")).name = "Canvas";

		GameObject title = SingletonBehaviour<PFSceneManager>.Instance.LoadScene("Title");
		EngineHost.Step(1);

		Assert.Same(title, SingletonBehaviour<PFSceneManager>.Instance.GetScene("Title"));
		Assert.Equal("Title", title.GetComponent<Title>().SceneName);
		string version = SingletonBehaviour<ApplicationInfomation>.Instance.ApplicationVersion;
		Assert.Equal(LocalizedString.Get("appliVersion") + " " + version, title.transform.Find("Data1").GetComponent<Text>().text);
		Assert.Equal(LocalizedString.Get("copyright"), title.transform.Find("Copyright").GetComponent<Text>().text);
	}
}
