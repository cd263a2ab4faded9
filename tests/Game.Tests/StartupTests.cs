/*
 * Drives the start-up screens by taps, each test inside its own GameSession (fresh engine, server
 * and first scene) that is disposed at the end. Tests check where the flow lands and the server's
 * Commands log, which holds the request names in the order received. Comparisons drop isReview,
 * and some also drop getInfoList, so only the other requests' order is pinned. OpenNameWindow
 * takes a new player from Title through the terms to the name window. Tests that need an existing
 * account first use ToFieldMap and Restart, then clear Commands so only the later requests count.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using PRIROVEL.Engine;
using GameRequest;
using Xunit;

public class StartupTests
{
	const string NameWindowPath = "Canvas/NameWindow(Clone)";

	static bool Loaded(string _scene)
	{
		return SingletonBehaviour<PFSceneManager>.Instance.GetScene(_scene) != null;
	}

	static void Until(Func<bool> _done)
	{
		// Raises GameSession's default cap of 600 frames to 3000; since each frame also sleeps 1
		// ms, a missed condition fails after at least 3 seconds of waiting.
		GameSession.Until(_done, 3000);
	}

	static void Tap(string _path)
	{
		GameSession.Tap(_path);
	}

	// Title as host loads it, a tap on the start bar, the terms accepted: the name window is open
	static void OpenNameWindow()
	{
		GameSession.Open("Title", 30);
		Tap("Canvas/Title(Clone)/ButtonRoot/Next");
		Until(() => AgreementWindow.CheckEnable());
		Tap("Canvas/AgreementWindow(Clone)/ImageBg/ButtonYes");
		Until(() => SingletonBehaviour<NameWindow>.Instance.CheckEnable());
	}

	static void TypeName(string _name)
	{
		Assert.True(EngineHost.Type(NameWindowPath + "/Input/InputTitleParent", _name));
		EngineHost.Step(2);
		Tap(NameWindowPath + "/Input/ButtonYes");
	}

	[Fact]
	public void FirstStartSignsUpThroughTermsAndNameIntoTheFirstBattle()
	{
		using (GameSession session = new GameSession())
		{
			OpenNameWindow();
			TypeName("Hero");
			// The confirmation panel comes up after the Yes under the input; the expected list
			// below shows confirmName was sent by then.
			Until(() => EngineHost.FindPath(NameWindowPath + "/Result").activeSelf);
			Assert.Equal("Play as Hero?", EngineHost.FindPath(NameWindowPath + "/Result/Message1").GetComponent<Text>().text);
			EngineHost.Step(1);
			Tap(NameWindowPath + "/Result/ButtonYes");
			// a fresh player (step 0) goes from the start-up's requests into the tutorial's first battle
			Until(() => Loaded("BattleController"));

			Assert.Equal("Hero", session.Server.Player.Name);
			Assert.Equal("Hero", PlayerParameterCache.GetPlayerName());
			Assert.Equal(session.Server.Player.UserloginId, SingletonBehaviour<AppRequest>.Instance.UserloginId);
			Assert.True(Login.AlreadySignup());
			Assert.False(SingletonBehaviour<NameWindow>.Instance.CheckEnable());
			// A first start asks the server to confirm the name before signing up, then authorizes
			// and loads user and item data.
			Assert.Equal(new string[] { "start", "confirmName", "signup", "authorize", "getUserData", "getItemInfo" },
				session.Server.Commands.Where(c => c != "isReview").ToArray());
		}
	}

	[Fact]
	public void RestartSignsThePlayerInThroughNewsToFieldMap()
	{
		using (GameSession session = new GameSession())
		{
			session.ToFieldMap();
			// Cleared so the restart's requests are counted alone.
			session.Server.Commands.Clear();

			session.Restart();
			// A scene-relative path: GameSession.FullPath turns it into
			// Canvas/Title(Clone)/ButtonRoot/Next.
			Tap("Title/ButtonRoot/Next");
			GameSession.NewsToMap();

			Assert.False(Loaded("Title"));
			Assert.Equal("Hero", PlayerParameterCache.GetPlayerName());
			// With the login saved, the restart sends no confirmName or signup, and the news adds
			// getInfoList.
			Assert.Equal(new string[] { "start", "authorize", "getUserData", "getItemInfo", "getInfoList" },
				session.Server.Commands.Where(c => c != "isReview").ToArray());
		}
	}

	[Fact]
	public void TakeOverFromTitleSignsInTheOtherDevicesAccount()
	{
		using (GameSession session = new GameSession())
		{
			// an account made on another device, with its take-over password set and its tutorial done
			GameServer.Player other = session.Server.Player;
			other.UserloginId = "100000001";
			other.Password = "old-device";
			other.FriendCode = "12345678";
			other.InheritPassword = "secret";
			other.Name = "Hero";
			other.Step = (int)TutorialStep.END;

			GameSession.Open("Title", 30);
			// With no saved data the left tap-bar button opens the take-over window; after a
			// sign-up the same button offers data deletion, as the delete test checks.
			Tap("Canvas/Title(Clone)/TapBar/Left");
			Until(() => SingletonBehaviour<InheritanceWindow>.Instance.CheckEnable());
			// The friend code serves as the ID, with the take-over password beside it.
			Assert.True(EngineHost.Type("Canvas/InheritanceWindow(Clone)/ImageBg/IDParent", "12345678"));
			Assert.True(EngineHost.Type("Canvas/InheritanceWindow(Clone)/ImageBg/PasswordParent", "secret"));
			Tap("Canvas/InheritanceWindow(Clone)/ImageBg/ButtonYes");
			Until(() => Loaded("NewsFrame"));

			Assert.Equal("100000001", SingletonBehaviour<AppRequest>.Instance.UserloginId);
			// The take-over replaces the account's password, so it no longer equals the old
			// device's.
			Assert.NotEqual("old-device", other.Password);
			Assert.Equal("Hero", PlayerParameterCache.GetPlayerName());
			Assert.DoesNotContain("signup", session.Server.Commands);
			// The take-over request comes where start and signup would, followed by the usual
			// authorize and data requests.
			Assert.Equal(new string[] { "inheritance", "authorize", "getUserData", "getItemInfo" },
				session.Server.Commands.Where(c => c != "isReview" && c != "getInfoList").ToArray());
		}
	}

	[Fact]
	public void MaintenanceAnswerBringsTitleBackWithTheServersMessage()
	{
		using (GameSession session = new GameSession())
		{
			// Set before any request, so the very first answer is the maintenance one.
			session.Server.Maintenance = "Back at 10:00.";
			GameSession.Open("Title", 30);
			Tap("Canvas/Title(Clone)/ButtonRoot/Next");
			Until(() => Maintenance.CheckEnable());

			Assert.True(Loaded("Title"));
			Assert.Equal("Back at 10:00.", EngineHost.FindPath("AlertCanvas/Maintenance(Clone)/ImageBg/Message").GetComponent<Text>().text);
			// The terms window is not open: the flow stops at the maintenance window.
			Assert.False(AgreementWindow.CheckEnable());
		}
	}
	[Fact]
	public void DeleteDataAsksFirstThenAuthorizesAgain()
	{
		using (GameSession session = new GameSession())
		{
			session.ToFieldMap();
			session.Restart();
			session.Server.Commands.Clear();
			// After a sign-up and restart, the left tap-bar button is labelled for data deletion.
			Assert.Equal(LocalizedString.Get("deleteData"), EngineHost.FindPath("Canvas/Title(Clone)/TapBar/Left/Text").GetComponent<Text>().text);
			Tap("Canvas/Title(Clone)/TapBar/Left");
			Assert.Equal(LocalizedString.Get("assetBundleDelete"), GameSession.AlertText());
			// NO on the confirmation: ten frames pass and no authorize may follow.
			GameSession.TapAlert(false);
			EngineHost.Step(10);
			Assert.DoesNotContain("authorize", session.Server.Commands);

			Tap("Canvas/Title(Clone)/TapBar/Left");
			// YES on the confirmation leads straight to authorize, with no start or signup before
			// it in the expected list.
			GameSession.TapAlert(true);
			Until(() => Loaded("NewsFrame"));
			Assert.Equal(new string[] { "authorize", "getUserData", "getItemInfo" },
				session.Server.Commands.Where(c => c != "isReview" && c != "getInfoList").ToArray());
		}
	}

	[Fact]
	public void OlderClientIsToldToUpdateAndTitleShowsTheVersionUp()
	{
		using (GameSession session = new GameSession())
		{
			// the server serves from one version above the client's (sent in each request's header)
			Version version = Version.Parse(SingletonBehaviour<ApplicationInfomation>.Instance.ApplicationVersion);
			// Example: a client at 1.2.x makes the server require 1.3.0, one minor version above,
			// so the start-up stops at the version-up alert.
			session.Server.RequiredVersion = new Version(version.Major, version.Minor + 1, 0).ToString();
			GameSession.Open("Title", 30);
			Tap("Canvas/Title(Clone)/ButtonRoot/Next");
			Until(() => GameSession.AlertText() != null);

			Assert.Equal(LocalizedString.Get("versionupMessage"), GameSession.AlertText());
			Assert.True(Loaded("Title"));
			Assert.DoesNotContain("confirmName", session.Server.Commands);
			Assert.False(AgreementWindow.CheckEnable());
		}
	}

	[Fact]
	public void BannedAccountIsStoppedAtAuthorizeWithTheBanWindow()
	{
		using (GameSession session = new GameSession())
		{
			session.ToFieldMap();
			session.Restart();
			// Banned is set after the restart so the saved login reaches authorize, which is the
			// request that gets refused.
			session.Server.Player.Banned = true;
			session.Server.Commands.Clear();
			Tap("Canvas/Title(Clone)/ButtonRoot/Next");
			Until(() => AccountBanWindow.CheckEnable());

			Assert.Equal("このアカウントは利用停止中です。", EngineHost.FindPath("AlertCanvas/AccountBanWindow(Clone)/ImageBg/Message").GetComponent<Text>().text);
			Assert.Equal(new string[] { "start", "authorize" }, session.Server.Commands.Where(c => c != "isReview").ToArray());
			Assert.True(Loaded("Title"));
			Assert.False(Loaded("NewsFrame"));
		}
	}

	[Fact]
	public void TitleMenuOpensTheTermsPageInTheWebViewAndCloses()
	{
		using (GameSession session = new GameSession())
		{
			GameSession.Open("Title", 30);
			// The menu opens within the tap itself, with no frame stepped before the check.
			Tap("Canvas/Title(Clone)/TapBar/Right");
			Assert.True(TitleMenu.CheckEnable());
			Assert.Equal(LocalizedString.Get("titleMenu"), EngineHost.FindPath("Canvas/TitleMenu(Clone)/ImageBg/Title").GetComponent<Text>().text);

			Tap("Canvas/TitleMenu(Clone)/ImageBg/Buttons/Application");
			// The web view object appears some frames after the tap and its page loads later
			// still, hence two waits.
			Until(() => GameObject.Find("WebViewObject(Clone)") != null);
			WebView view = GameObject.Find("WebViewObject(Clone)").GetComponent<WebView>();
			Until(() => !view.Loading);
			Assert.Equal(session.Server.BaseUrl + "page/Application", view.Url);
			Assert.Contains("<title>Application</title>", view.Html);
			Assert.True(TitleMenu.CheckEnable());

			Tap("Canvas/TitleMenu(Clone)/ImageBg/ButtonClose");
			EngineHost.Step(1);
			Assert.False(TitleMenu.CheckEnable());
		}
	}

	[Fact]
	public void DownloadScreenRunsToItsEndAndGoesOnToTheNews()
	{
		using (GameSession session = new GameSession())
		{
			// the device build: resources from the manifests the authorize answer names, through the Download screen
			session.ToFieldMap();
			session.Restart();
			// Switched on after the restart and before Next, so this start-up goes through the
			// Download screen.
			SingletonBehaviour<ApplicationInfomation>.Instance.Environment.UseAssetBundle = true;
			Tap("Canvas/Title(Clone)/ButtonRoot/Next");
			Until(() => Loaded("Download"));
			// the shared bundle is not on the device yet: asked first, then fetched with the download page open, then loaded
			Until(() => GameSession.AlertText() != null);
			Assert.Equal(LocalizedString.Get("downloadConfirmation"), GameSession.AlertText());
			GameSession.TapAlert(true);
			// Both must hold: the common bundle file written to disk and the Next button shown.
			Until(() => File.Exists(BundleLoader.GetBundleFilePath("common")) && EngineHost.FindPath("Canvas/Download(Clone)/NextButton").activeSelf);
			Assert.True(WebViewController.IsWebViewOpen());
			Assert.Equal("100%", EngineHost.FindPath("Canvas/Download(Clone)/Progress/Rate").GetComponent<Text>().text);
			Tap("Canvas/Download(Clone)/NextButton");
			Until(() => Loaded("NewsFrame"));

			Assert.False(EngineHost.FindPath("Canvas/Title(Clone)/ButtonRoot").activeSelf);
		}
	}
}
