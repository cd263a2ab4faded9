/*
 * Exercises the game's request classes (Login, User, Card) against a GameServer.Server started for
 * each test. It checks that answers fill the client caches and that error and maintenance answers
 * reach the handling code. The constructor resets the engine, clears a fixed temporary data
 * folder, loads master data into Master and points the game's request URL at the server; Dispose
 * stops the server. Answers only arrive as frames are stepped, so every request goes through run,
 * and each test first calls signupAndAuthorize.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using PRIROVEL.Engine;
using GameRequest;
using Xunit;

public class ServerTests : IDisposable
{
	private readonly GameServer.Server server;

	public ServerTests()
	{
		EngineHost.Reset();
		DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
		while (!Directory.Exists(Path.Combine(dir.FullName, "src", "Resources"))) dir = dir.Parent;
		EngineHost.ResourcesPath = Path.Combine(dir.FullName, "src", "Resources");
		string data = Path.Combine(Path.GetTempPath(), "prirovel_server_tests");
		// Clearing the folder removes any saved login, so Login.AlreadySignup starts false, as
		// signupAndAuthorize asserts.
		if (Directory.Exists(data)) Directory.Delete(data, true);
		EngineHost.DataPath = data;
		string master = Path.Combine(EngineHost.ResourcesPath, "MasterData", "master.json");
		// The same master.json is loaded into the client's Master and handed to the server when it
		// starts.
		SingletonBehaviour<Master>.Instance.Add(File.ReadAllText(master));
		server = GameServer.Server.Start(master);
		SingletonBehaviour<ApplicationInfomation>.Instance.Environment.RequestUrl = server.BaseUrl;
	}

	public void Dispose()
	{
		server.Stop();
	}

	/// <summary>Sends through the game's request classes and steps frames until the callback ran.</summary>
	private static RequestParameter run(Action<UnityEngine.Events.UnityAction<RequestParameter>> _send)
	{
		RequestParameter answer = null;
		_send(p => answer = p);
		// If no answer comes within 300 frames, answer stays null and Assert.NotNull fails the
		// test instead of it waiting forever.
		for (int i = 0; i < 300 && answer == null; i++) EngineHost.Step(1);
		Assert.NotNull(answer);
		return answer;
	}

	private void signupAndAuthorize()
	{
		Assert.False(run(cb => Login.Start(cb)).IsFailed);
		Assert.False(Login.AlreadySignup());
		// The name goes out padded with spaces; the user-data test expects it back as 新人 without
		// them.
		Assert.False(run(cb => Login.Signup(" 新人 ", cb)).IsFailed);
		Assert.True(Login.AlreadySignup());
		RequestParameter authorize = run(cb => Login.Authorize(cb, false));
		Assert.False(authorize.IsFailed);
		Assert.Equal(server.BaseUrl + "master", authorize.Response["masterUrl"]);
	}

	[Fact]
	public void SignupAuthorizeThenGetUserDataFillsPlayerAndCards()
	{
		signupAndAuthorize();

		Assert.False(run(cb => User.GetUserData(cb)).IsFailed);

		Assert.Equal("新人", PlayerParameterCache.GetPlayerName());
		Assert.Equal(server.Player.Zeni, PlayerParameterCache.GetZeni());
		Assert.Equal(server.Player.Cards.Count, CardCache.Count());
		GameServer.ServerCard first = server.Player.Cards[0];
		Assert.Equal(first.ItemNo, CardCache.Find(first.Serial).ItemNo);
		Assert.Equal(2, TeamCache.GetCount());

		// A step that is set is the step read back.
		Assert.False(run(cb => User.SetStep(700, cb)).IsFailed);
		Assert.Equal(700, PlayerParameterCache.GetStep());
	}

	[Fact]
	public void ErrorStatusReachesIsFailedWithTheServersText()
	{
		signupAndAuthorize();

		RequestParameter sell = run(cb => Card.SellCard(new List<long> { 1 }, cb));

		Assert.True(sell.IsFailed);
		Assert.False(AppRequestHandling.IsForceMoving(sell));
		Assert.Equal("キャラが見つかりません。", sell.UserError);
	}

	[Fact]
	public void MaintenanceAnswerSendsTheGameBackToTitleWithTheMessage()
	{
		signupAndAuthorize();
		// This class sets up no scene roots, so a root named Canvas is made before the maintenance
		// answer brings Title up.
		UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Canvas")).name = "Canvas";
		server.Maintenance = "ただいまメンテナンス中です。";

		RequestParameter answer = run(cb => User.GetUserData(cb));

		Assert.True(AppRequestHandling.IsForceMoving(answer));
		Title title = SingletonBehaviour<PFSceneManager>.Instance.GetScene("Title").GetComponent<Title>();
		Assert.Equal(Title.StartOption.Maintenance, title.Option);
		Assert.Equal("ただいまメンテナンス中です。", title.MaintenanceMessageAssigne);
	}
}
