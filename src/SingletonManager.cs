using UnityEngine;

/// <summary>
/// 싱글톤 객체를 Manager 가 가지고 있다.
/// </summary>
public class SingletonManager
{
	private static GameObject instance = null;
	
	/// <summary>
	/// Created on first access and kept across scene loads, so the components added to it by
	/// Singleton persist too.
	/// </summary>
	public static GameObject Instance {
		get {
			if (instance == null) {
				instance = new GameObject ("- SingletonManager");
				GameObject.DontDestroyOnLoad (instance);
			}
			
			return instance;
		}
	}
}
