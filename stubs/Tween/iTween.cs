// Stand-in for iTween: Hash, PunchScale and ShakePosition. A small working replacement that moves
// the object over game time each frame and puts it back where it was at the end.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween
{
	GameObject target;
	bool shake;
	Vector3 amount, origin;
	float time, passed;

	static List<iTween> running = new List<iTween>();

	internal static void Reset() { running.Clear(); }

	public static Hashtable Hash(params object[] args)
	{
		var table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	/// <summary>The scale jumps by amount and swings back to where it was over time.</summary>
	public static void PunchScale(GameObject target, Vector3 amount, float time) { Start(target, false, amount, time); }

	/// <summary>Shakes the world position by up to x and y for time, then puts it back.</summary>
	public static void ShakePosition(GameObject target, Hashtable args)
	{
		var amount = new Vector3(Get(args, "x"), Get(args, "y"), Get(args, "z"));
		Start(target, true, amount, Get(args, "time"));
	}

	static float Get(Hashtable args, string key) { return args.ContainsKey(key) ? System.Convert.ToSingle(args[key]) : 0f; }

	static void Start(GameObject target, bool shake, Vector3 amount, float time)
	{
		// A new tween of the same kind on the object replaces the running one from its rest value.
		foreach (var old in running.ToArray())
			if (old.target == (object)target && old.shake == shake) { old.Apply(0f, true); running.Remove(old); }
		var tween = new iTween { target = target, shake = shake, amount = amount, time = time };
		tween.origin = shake ? target.transform.position : target.transform.localScale;
		running.Add(tween);
	}

	internal static void Update()
	{
		foreach (var tween in running.ToArray())
		{
			if (!tween.target) { running.Remove(tween); continue; }
			tween.passed += Time.deltaTime;
			float t = tween.time <= 0 ? 1f : Mathf.Clamp01(tween.passed / tween.time);
			tween.Apply(t, t >= 1f);
			if (t >= 1f) running.Remove(tween);
		}
	}

	void Apply(float t, bool end)
	{
		if (shake)
		{
			Vector3 offset = end ? Vector3.zero : new Vector3(Random.Range(-amount.x, amount.x), Random.Range(-amount.y, amount.y), Random.Range(-amount.z, amount.z)) * (1 - t);
			target.transform.position = origin + offset;
		}
		else
		{
			target.transform.localScale = end ? origin : origin + amount * ((float)System.Math.Sin(t * System.Math.PI * 3) * (1 - t));
		}
	}
}
