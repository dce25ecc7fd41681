// Stand-in for NGUI 3: widgets, panel, buttons and their click messages, slider, localization and
// NGUITools; a small working replacement with only the members the game calls. Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int depth;
	public float alpha { get { return color.a; } set { color.a = value; } }
	public virtual void MakePixelPerfect() { }
}

public class UIAtlas : MonoBehaviour { }

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;
	float fill = 1f;
	/// <summary>Clamped to [0,1].</summary>
	public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
}

public class UILabel : UIWidget
{
	public string text = "";
	public int fontSize = 16;
}

public class UI2DSprite : UIWidget
{
	public Sprite sprite2D;
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

public class UIPanel : MonoBehaviour
{
	public Vector2 clipOffset;
}

public class UIButton : MonoBehaviour { }

/// <summary>On a click, sends functionName to target (its own object when none) with this object.</summary>
public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	void OnClick()
	{
		if (string.IsNullOrEmpty(functionName)) return;
		(target != null ? target : gameObject).SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public VoidDelegate onClick;

	void OnClick() { if (onClick != null) onClick(gameObject); }

	public static UIEventListener Get(GameObject go)
	{
		var listener = go.GetComponent<UIEventListener>();
		return listener != null ? listener : go.AddComponent<UIEventListener>();
	}
}

public class UISlider : MonoBehaviour
{
	public UIWidget foregroundWidget;
	float current = 1f;
	public float value { get { return current; } set { current = Mathf.Clamp01(value); } }
	public float sliderValue { get { return value; } set { this.value = value; } }
}

/// <summary>Shows its key's text, in the current language, on the UILabel beside it.</summary>
public class UILocalize : MonoBehaviour
{
	public string key;

	void Start() { OnLocalize(); }

	internal void OnLocalize()
	{
		var label = GetComponent<UILabel>();
		if (label != null && !string.IsNullOrEmpty(key)) label.text = Localization.Get(key);
	}
}

/// <summary>Reads Resources/Localization.txt: a CSV whose header is KEY followed by the languages.</summary>
public static class Localization
{
	static Dictionary<string, string[]> table;
	static string[] languages;
	static string current;

	internal static void Reset() { current = null; }

	static void Load()
	{
		if (table != null) return;
		table = new Dictionary<string, string[]>();
		var asset = Resources.Load<TextAsset>("Localization");
		string[] lines = asset.text.Replace("\r", "").Split('\n');
		languages = Split(lines[0]);
		for (int i = 1; i < lines.Length; i++)
		{
			if (lines[i].Trim().Length == 0) continue;
			string[] cells = Split(lines[i]);
			table[cells[0]] = cells;
		}
	}

	/// <summary>One CSV line: commas separate cells, double quotes wrap a cell that holds commas.</summary>
	static string[] Split(string line)
	{
		var cells = new List<string>();
		var cell = new System.Text.StringBuilder();
		bool quoted = false;
		for (int i = 0; i < line.Length; i++)
		{
			char c = line[i];
			if (c == '"' && quoted && i + 1 < line.Length && line[i + 1] == '"') { cell.Append('"'); i++; }
			else if (c == '"') quoted = !quoted;
			else if (c == ',' && !quoted) { cells.Add(cell.ToString()); cell.Clear(); }
			else cell.Append(c);
		}
		cells.Add(cell.ToString());
		return cells.ToArray();
	}

	public static string language {
		get { Load(); return current ?? languages[1]; }
		set {
			Load();
			current = value;
			foreach (var localize in Engine.Live<UILocalize>()) localize.OnLocalize();
		}
	}

	public static string Get(string key)
	{
		Load();
		int column = Array.IndexOf(languages, language);
		return table.TryGetValue(key, out var cells) && column > 0 && column < cells.Length ? cells[column] : key;
	}
}

public static class NGUITools
{
	public static float soundVolume = 1f;

	/// <summary>Clones the prefab under parent with its local position, rotation, scale and layer reset.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		var go = (GameObject)UnityEngine.Object.Instantiate(prefab);
		go.transform.SetParent(parent.transform, false);
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		go.layer = parent.layer;
		return go;
	}

	/// <summary>The camera that draws this layer: one on the same layer, else the main camera.</summary>
	public static Camera FindCameraForLayer(int layer)
	{
		foreach (var camera in Engine.Live<Camera>())
			if (camera.gameObject.layer == layer) return camera;
		return Camera.main;
	}
}

public class BetterList<T> : List<T> { }
