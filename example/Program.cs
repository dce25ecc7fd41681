// The start: plays the host's part for the title scene. It builds the objects TitleManager's scene
// holds, loads "title", taps once, waits for the buttons, clicks Story mode and prints the scene
// the game loaded. What the game logs (Debug.Log) goes to the console too.
using System;
using UnityEngine;

public static class Program
{
	public static int Main()
	{
		Engine.Reset();
		TitleManager title = null;
		Engine.scenes["title"] = () => title = Scenes.Title();
		Application.LoadLevel("title");
		Engine.Run(1f);
		Engine.Tap();
		UIButton story = null;
		Engine.RunUntil(() => (story = title.btn_storyMode.GetComponent<UIButton>()).enabled, 5f);
		Console.WriteLine("Story mode button enabled: " + story.enabled);
		Engine.Click(title.btn_storyMode.gameObject);
		Engine.Frame();
		Console.WriteLine("Game mode: " + Singleton<UserDataManager>.Instance.GetGameMode());
		Console.WriteLine("Loaded scene: " + Application.loadedLevelName);
		return Application.loadedLevelName == "StroyMode" ? 0 : 1;
	}
}
