using UnityEngine;
using System.Collections.Generic;
using Facebook.MiniJSON;

/// <summary>
/// Graph API helpers for LoginSceneManager: builds the picture query and reads the answers.
/// </summary>
public class Util
{
	public static void Log(string message)
	{
		Debug.Log(message);
	}

	/// <summary>
	/// The Graph query for a user's picture; redirect=false makes it answer with JSON holding the
	/// picture's URL instead of the image.
	/// </summary>
	public static string GetPictureURL(string facebookID, int w, int h)
	{
		return "/" + facebookID + "/picture?width=" + w + "&height=" + h + "&redirect=false";
	}

	/// <summary>
	/// The profile's string fields, such as id and first_name.
	/// </summary>
	public static Dictionary<string, string> DeserializeJSONProfile(string response)
	{
		var responseObject = Json.Deserialize(response) as Dictionary<string, object>;
		var profile = new Dictionary<string, string>();
		foreach (var field in responseObject)
		{
			if (field.Value is string)
				profile[field.Key] = (string)field.Value;
		}
		return profile;
	}

	public static List<object> DeserializeJSONFriends(string response)
	{
		var responseObject = Json.Deserialize(response) as Dictionary<string, object>;
		object friends;
		if (responseObject.TryGetValue("friends", out friends))
			return (List<object>)((Dictionary<string, object>)friends)["data"];
		return new List<object>();
	}

	public static List<object> DeserializeScores(string response)
	{
		var responseObject = Json.Deserialize(response) as Dictionary<string, object>;
		return (List<object>)responseObject["data"];
	}

	public static string DeserializePictureURLString(string response)
	{
		var responseObject = Json.Deserialize(response) as Dictionary<string, object>;
		var picture = (Dictionary<string, object>)responseObject["data"];
		return (string)picture["url"];
	}
}
