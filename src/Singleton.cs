/*
 * Lazily adds a T component to the persistent SingletonManager object on first Instance access,
 * then caches it.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : class
{
	// 객체
	private static T instance;
	public static T Instance {
		get {
			if (instance == null) {
				instance = SingletonManager.Instance.AddComponent (typeof(T)) as T;
			}
			return instance;
		}
	}

	//인스턴스 생성
	public static void Instantiate ()
	{
		instance = Instance;
	}
}
