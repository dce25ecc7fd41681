/*
 * Runs the login scene against the test's FB double: the constructor resets the scene's static
 * caches, registers users with friends, scores and picture files, and captures the console. The
 * tests sign in through the Facebook button and read the profile, friends, sorted scores and
 * cached pictures from private static fields. They cover pictures fetched only once, scores posted
 * on a logged-in click, retried profile and score queries, and a challenge request that is sent or
 * cancelled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class LoginTests : TestBase
{
	LoginSceneManager login;
	readonly StringWriter log = new StringWriter();

	public LoginTests()
	{
		// These statics outlive a single test, so each test starts with an empty picture cache and
		// no score list.
		typeof(LoginSceneManager).GetField("friendImages", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new Dictionary<string, Texture>());
		typeof(LoginSceneManager).GetField("scores", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		// User 1 is the player, with friends 2 and 3; user 4 is only invitable at first.
		AddUser("1", "Ann", "2", "3");
		AddUser("2", "Bo");
		AddUser("3", "Cy");
		FB.users["1"].invitableFriends.Add("4");
		AddUser("4", "Di");
		FB.scores["2"] = 50;
		FB.scores["1"] = 200;
		FB.scores["3"] = 90;
		FB.player = "1";
		Console.SetOut(log);
	}

	static void AddUser(string id, string name, params string[] friends)
	{
		string file = Path.Combine(Path.GetTempPath(), "fb_picture_" + id + ".png");
		// Each user gets a small file that differs by its last byte; its file URI serves as the
		// picture address.
		File.WriteAllBytes(file, new byte[] { 137, 80, 78, 71, (byte)id[0] });
		FB.users[id] = new FB.User { id = id, first_name = name, picture = new Uri(file).AbsoluteUri, friends = friends.ToList() };
	}

	/// <summary>
	/// GetValue(null) only works for static fields, so this reads the scene's statics.
	/// </summary>
	static object Field(string name) { return typeof(LoginSceneManager).GetField(name, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance).GetValue(null); }

	static List<int> Scores()
	{
		// Each score entry is a dictionary whose "score" value is converted to int.
		return ((List<object>)Field("scores")).Select(e => Convert.ToInt32(((Dictionary<string, object>)e)["score"])).ToList();
	}

	void SignIn()
	{
		Load("login", () => login = Scenes.Login());
		Engine.Click(login.facebookButton.gameObject);
		Engine.Run(0.2f);
	}

	[Fact]
	public void SignInShowsProfilePictureAndSortedScores()
	{
		Load("login", () => login = Scenes.Login());
		Assert.False(FB.IsLoggedIn);
		Engine.Click(login.facebookButton.gameObject);
		// Time is paused while the login is pending and resumes once it completes.
		Assert.Equal(0f, Time.timeScale);
		Engine.Run(0.2f);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(FB.IsLoggedIn);
		Assert.False(login.facebookButton.enabled);
		Assert.Equal("Ann", ((Dictionary<string, string>)Field("profile"))["first_name"]);
		Assert.Equal(2, ((List<object>)Field("friends")).Count);
		Assert.Equal(FB.users["1"].picture, login.myTexture.mainTexture.name);
		Assert.Equal(new[] { 200, 90, 50 }, Scores());
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void PicturesAreFetchedOnceAndANewScorerIsCachedOnReturn()
	{
		SignIn();
		var images = (Dictionary<string, Texture>)Field("friendImages");
		// The player's picture and both friends' pictures are cached after sign-in.
		Assert.Equal(new[] { "1", "2", "3" }, images.Keys.OrderBy(k => k));

		// Back in the scene while logged in: the scores are asked for twice, and both answers find
		// the new scorer's picture missing.
		FB.scores["4"] = 70;
		Application.LoadLevel("login");
		Engine.Run(0.2f);
		Assert.Empty(Engine.exceptions);
		Assert.Equal(new[] { 200, 90, 70, 50 }, Scores());
		Assert.Equal(new[] { "1", "2", "3", "4" }, images.Keys.OrderBy(k => k));
		Assert.Equal(FB.users["4"].picture, images["4"].name);
		// A single query for user 2's picture shows the cache stops a second fetch.
		Assert.Equal(1, FB.queries.Count(q => q.StartsWith("/2/picture")));
	}

	[Fact]
	public void LoggedInClickPostsTheScore()
	{
		SignIn();
		// The click that lands before Update disables the button again, as with a remembered session.
		login.facebookButton.enabled = true;
		Engine.Click(login.facebookButton.gameObject);
		Engine.Frame();
		// A logged-in click posts a score of 100111111 for the player.
		Assert.Equal(100111111, FB.scores["1"]);
		Assert.Contains("Result: {\"success\":true}", log.ToString());
	}

	[Fact]
	public void ProfileErrorsAreRetriedAndScoreErrorsKeepTheOldList()
	{
		FB.failOnce.Add("/v2.0/me");
		SignIn();
		// One failed profile query is followed by exactly one retry.
		Assert.Equal(2, FB.queries.Count(q => q.StartsWith("/v2.0/me")));
		Assert.Equal("Ann", ((Dictionary<string, string>)Field("profile"))["first_name"]);

		FB.failOnce.Add("/app/scores");
		FB.failOnce.Add("/app/scores");
		FB.scores["2"] = 999;
		Application.LoadLevel("login");
		Engine.Run(0.2f);
		// One query at sign-in plus the two on return, which both fail, so the list keeps the old
		// order and ignores the new 999.
		Assert.Equal(3, FB.queries.Count(q => q.StartsWith("/app/scores")));
		Assert.Equal(new[] { 200, 90, 50 }, Scores());

		// A profile request that keeps failing is sent again three times, then given up.
		int asked = FB.queries.Count(q => q.StartsWith("/v2.0/me"));
		FB.failOnce.AddRange(Enumerable.Repeat("/v2.0/me", 10));
		Application.LoadLevel("login");
		Engine.Run(1f);
		// A profile query that keeps failing is sent once and then retried three times, for 4 in
		// total.
		Assert.Equal(asked + 4, FB.queries.Count(q => q.StartsWith("/v2.0/me")));
	}

	[Fact]
	public void ChallengeSendsAnInviteAndReadsTheAnswer()
	{
		SignIn();
		var challenge = GameObject.Find("challengeButton");
		Engine.Click(challenge);
		Engine.Frame();
		// The challenge is sent with an empty recipient list.
		Assert.Empty((string[])FB.requests[0]["to"]);
		Assert.Equal("Friend Smash is smashing! Check it out.", FB.requests[0]["message"]);
		Assert.Contains("Request sent", log.ToString());

		FB.cancelRequests = true;
		Engine.Click(challenge);
		Assert.Equal(0f, Time.timeScale);
		Engine.Frame();
		Assert.Equal(1f, Time.timeScale);
		// A cancelled request adds nothing to FB.requests.
		Assert.Single(FB.requests);
		Assert.Contains("Request cancelled", log.ToString());
	}
}
