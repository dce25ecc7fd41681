// The tests' scene builders: each builds the objects a scene of the game holds (the scene's script,
// the objects its fields point at, prefabs under an inactive holder), with blank placeholders for
// art. The example links this file for the title scene.
using System;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>A child of the object, found by name as a player would spot it.</summary>
	public static Transform Find(this Transform parent, string name)
	{
		foreach (Transform child in parent) if (child.name == name) return child;
		return null;
	}

	public static GameObject Obj(string name, GameObject parent = null, bool active = true)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		go.SetActive(active);
		return go;
	}

	public static T Add<T>(string name, GameObject parent = null, bool active = true) where T : Component
	{
		return Obj(name, parent, active).AddComponent<T>();
	}

	/// <summary>A holder for prefabs: inactive, so they neither wake nor update, as assets don't.</summary>
	public static GameObject Prefabs() { return Obj("prefabs", null, false); }

	/// <summary>A button wired to its handler by a UIButtonMessage, as the game's scenes do.</summary>
	public static GameObject Button(string name, MonoBehaviour target, string functionName, GameObject parent = null)
	{
		var go = Obj(name, parent);
		go.AddComponent<UISprite>();
		var message = go.AddComponent<UIButtonMessage>();
		message.target = target != null ? target.gameObject : null;
		message.functionName = functionName;
		return go;
	}

	/// <summary>An audio controller whose AudioDatas hold blank clips, in the order given.</summary>
	public static UISceneAudioController Audio(params string[] names)
	{
		var controller = Add<UISceneAudioController>("Audio");
		controller.AudioDatas = Array.ConvertAll(names, n => new AudioData { name = n, clip = Resources.Load<AudioClip>("Sounds/" + n) });
		return controller;
	}

	public static TitleManager Title()
	{
		var manager = Add<TitleManager>("TitleManager");
		manager.sceneAudioController = Audio("BG", "TOUCH", "MENU", "BUTTON");
		manager.titleBg = Obj("titleBg");
		manager.pleaseTouch = Add<UIWidget>("pleaseTouch");
		manager.shadow = Add<UIWidget>("shadow");
		manager.panelShadow = Add<UIWidget>("panelShadow");
		manager.btn_storyMode = Button("btn_storyMode", manager, "OnClick_storyMode").GetComponent<UISprite>();
		manager.btn_off = Button("btn_off", manager, "OnClick_quit").GetComponent<UISprite>();
		manager.btn_freeMode = Button("btn_freeMode", manager, "OnClick_freeMode").GetComponent<UISprite>();
		foreach (var button in new UIWidget[] { manager.btn_storyMode, manager.btn_off, manager.btn_freeMode })
		{
			button.gameObject.AddComponent<UIButton>().enabled = false;
			button.gameObject.SetActive(false);
		}
		manager.setting = Add<UIPanel>("setting");
		manager.setting.enabled = false;
		manager.SoundOn = Button("SoundOn", manager, "SoundOffCheck", manager.setting.gameObject).GetComponent<UISprite>();
		manager.SoundOff = Button("SoundOff", manager, "SoundOnCheck", manager.setting.gameObject).GetComponent<UISprite>();
		manager.VibrationOn = Button("VibrationOn", manager, "VibrationOffCheck", manager.setting.gameObject).GetComponent<UISprite>();
		manager.VibrationOff = Button("VibrationOff", manager, "VibrationOnCheck", manager.setting.gameObject).GetComponent<UISprite>();
		manager.PushOn = Button("PushOn", manager, "pushOffCheck", manager.setting.gameObject).GetComponent<UISprite>();
		manager.PushOff = Button("PushOff", manager, "pushOnCheck", manager.setting.gameObject).GetComponent<UISprite>();
		return manager;
	}
}
