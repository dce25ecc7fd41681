// Stand-in for the Facebook Unity SDK (FB, FBResult, FacebookDelegate, Facebook.HttpMethod) and the
// Graph API behind it: a sign-in service and its server, so a plain stand-in. The host fills an
// in-memory graph (users, first names, friends, picture URLs, app scores); queries are answered
// from it on the next frame, as a network answer would arrive; posted scores are stored.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Facebook.MiniJSON;
using UnityEngine;

namespace Facebook
{
	public enum HttpMethod { GET, POST, DELETE }
}

public delegate void FacebookDelegate(FBResult result);
public delegate void InitDelegate();
public delegate void HideUnityDelegate(bool isUnityShown);

public class FBResult
{
	public FBResult(string text, string error = null) { Text = text; Error = error; }
	public string Text { get; private set; }
	public string Error { get; private set; }
}

public static class FB
{
	// ---- the host's part: the in-memory graph and the player's answers to the dialogs ----
	public class User
	{
		public string id, first_name, picture;
		public List<string> friends = new List<string>();
		public List<string> invitableFriends = new List<string>();
	}
	public static Dictionary<string, User> users = new Dictionary<string, User>();
	/// <summary>The user the login dialog signs in as; null: the player cancels it.</summary>
	public static string player;
	/// <summary>The app's scores by user id, in the order they were stored.</summary>
	public static Dictionary<string, long> scores = new Dictionary<string, long>();
	/// <summary>Queries starting with one of these get an error answer once.</summary>
	public static List<string> failOnce = new List<string>();
	/// <summary>The player cancels the request dialog.</summary>
	public static bool cancelRequests;
	/// <summary>Requests sent through AppRequest, as the server got them.</summary>
	public static List<Dictionary<string, object>> requests = new List<Dictionary<string, object>>();
	/// <summary>Every Graph query asked, in order.</summary>
	public static List<string> queries = new List<string>();

	static List<Action> pending = new List<Action>();
	static HideUnityDelegate hide;

	public static bool IsLoggedIn { get; private set; }
	public static string UserId { get; private set; }

	internal static void Reset()
	{
		users.Clear(); scores.Clear(); failOnce.Clear(); requests.Clear(); queries.Clear(); pending.Clear();
		player = null; cancelRequests = false; hide = null; IsLoggedIn = false; UserId = "";
	}

	internal static void Update()
	{
		var now = pending.ToList();
		pending.Clear();
		foreach (var answer in now) answer();
	}

	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
	{
		hide = onHideUnity;
		pending.Add(() => { if (onInitComplete != null) onInitComplete(); });
	}

	/// <summary>
	/// scope is ignored: no permission is asked for or recorded.
	/// </summary>
	public static void Login(string scope = "", FacebookDelegate callback = null)
	{
		if (hide != null) hide(false);
		pending.Add(() => {
			if (player != null && users.ContainsKey(player)) { IsLoggedIn = true; UserId = player; }
			if (hide != null) hide(true);
			string text = IsLoggedIn ? Json.Serialize(new Dictionary<string, object> { { "is_logged_in", true }, { "user_id", UserId } })
				: "{\"cancelled\":true}";
			if (callback != null) callback(new FBResult(text));
		});
	}

	/// <summary>
	/// filters, excludeIds and maxRecipients are ignored, and the ids in to are not checked against
	/// users.
	/// </summary>
	public static void AppRequest(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null,
		int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null)
	{
		if (hide != null) hide(false);
		pending.Add(() => {
			if (hide != null) hide(true);
			string text;
			if (cancelRequests) text = "{\"cancelled\":true}";
			else
			{
				var request = new Dictionary<string, object> { { "request", (requests.Count + 1).ToString() }, { "to", to ?? new string[0] },
					{ "message", message }, { "data", data }, { "title", title } };
				requests.Add(request);
				text = Json.Serialize(new Dictionary<string, object> { { "request", request["request"] }, { "to", request["to"] } });
			}
			if (callback != null) callback(new FBResult(text));
		});
	}

	public static void API(string query, Facebook.HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null)
	{
		queries.Add(query);
		pending.Add(() => {
			string error = null, text = null;
			string failing = failOnce.FirstOrDefault(q => query.StartsWith(q));
			if (failing != null) { failOnce.Remove(failing); error = "500 Internal Server Error"; }
			else if (!IsLoggedIn) error = "An active access token must be used to query information about the current user.";
			else
			{
				object answer = Answer(query, method, formData);
				if (answer == null) error = "(#803) Some of the aliases you requested do not exist: " + query;
				else text = Json.Serialize(answer);
			}
			if (callback != null) callback(new FBResult(text ?? "", error));
		});
	}

	static object Answer(string query, Facebook.HttpMethod method, Dictionary<string, string> formData)
	{
		string[] parts = query.Split('?');
		var path = parts[0].Split('/').Where(p => p.Length > 0 && !Regex.IsMatch(p, @"^v\d+\.\d+$")).ToList();
		var args = parts.Length > 1 ? parts[1].Split('&').Select(a => a.Split('=')).ToDictionary(a => a[0], a => a.Length > 1 ? a[1] : "") : new Dictionary<string, string>();
		if (path.Count == 0) return null;
		if (path[0] == "app")
		{
			if (path.Count != 2 || path[1] != "scores") return null;
			var limit = Regex.Match(query, @"limit\((\d+)\)");
			int count = limit.Success ? int.Parse(limit.Groups[1].Value) : 25;
			// Stored scores of all users are listed, up to the limit, in storing order rather than
			// highest first as the Graph API sorts them, and name holds only the first name.
			return Data(scores.Take(count).Select(s => (object)new Dictionary<string, object> {
				{ "score", s.Value }, { "user", new Dictionary<string, object> { { "id", s.Key }, { "name", users.TryGetValue(s.Key, out var u) ? u.first_name : "" } } } }).ToList());
		}
		string id = path[0] == "me" ? UserId : path[0];
		if (!users.TryGetValue(id, out var user)) return null;
		if (path.Count == 1)
		{
			var node = new Dictionary<string, object>();
			string fields = args.TryGetValue("fields", out var f) ? f : "id,first_name";
			foreach (string field in TopLevel(fields))
			{
				string name = field.Split('.', '(')[0];
				if (name == "id") node["id"] = user.id;
				else if (name == "first_name") node["first_name"] = user.first_name;
				else if (name == "friends") node["friends"] = Data(user.friends.Where(users.ContainsKey).Select(i => Person(users[i])).ToList());
				else if (name == "invitable_friends") node["invitable_friends"] = Data(user.invitableFriends.Where(users.ContainsKey).Select(i => Person(users[i])).ToList());
				else if (name == "picture") node["picture"] = Picture(user);
				else return null;
			}
			return node;
		}
		if (path.Count == 2 && path[1] == "picture" && method == Facebook.HttpMethod.GET) return Picture(user);
		// No publish_actions permission is checked before a score is stored.
		if (path.Count == 2 && path[1] == "scores" && method == Facebook.HttpMethod.POST && formData != null && formData.ContainsKey("score"))
		{
			scores[user.id] = long.Parse(formData["score"]);
			return new Dictionary<string, object> { { "success", true } };
		}
		return null;
	}

	static IEnumerable<string> TopLevel(string fields)
	{
		int depth = 0, start = 0;
		for (int i = 0; i <= fields.Length; i++)
		{
			if (i == fields.Length || (fields[i] == ',' && depth == 0)) { yield return fields.Substring(start, i - start); start = i + 1; }
			else if (fields[i] == '(') depth++;
			else if (fields[i] == ')') depth--;
		}
	}

	static Dictionary<string, object> Data(object data) { return new Dictionary<string, object> { { "data", data } }; }
	/// <summary>
	/// Only url and is_silhouette; the Graph API's picture data also holds width and height.
	/// </summary>
	static object Picture(User u) { return Data(new Dictionary<string, object> { { "url", u.picture }, { "is_silhouette", u.picture == null } }); }
	static object Person(User u) { return new Dictionary<string, object> { { "id", u.id }, { "first_name", u.first_name }, { "picture", Picture(u) } }; }
}
