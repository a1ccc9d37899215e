/*
 * Provides one lazily found instance per component type: Instance returns the cached object, or
 * searches the scene with FindObjectOfType and logs an error if there is none. On Awake a
 * duplicate component destroys itself, while the surviving one is kept across scene loads.
 */
using System;
using UnityEngine;
public abstract class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;
    public static T Instance
	{
		get
		{
			if (instance == null)
			{
					// インスタンスが未格納の場合、オブジェクトから対象の型をアタッチしてるオブジェクトを探して格納する
					// ※対象の型をアタッチしたオブジェクトが取得できない場合はエラーとする
					Type type = typeof(T);
				instance = (T)FindObjectOfType(type);
				if (instance == null)
				{
					Debug.LogError(type + " をアタッチしているGameObjectはありません");
				}
			}
			return instance;
		}
	}
	protected virtual void Awake()
	{
			// 他のGameObjectにアタッチされているか調べる.
			// アタッチされている場合は破棄する.
			if (this != Instance)
		{
			// Only the duplicate component is destroyed, not its GameObject.
			Destroy(this);
			Debug.LogError(
				typeof(T) +
				" は既に他のGameObjectにアタッチされているため、コンポーネントを破棄しました." +
				" アタッチされているGameObjectは " + Instance.gameObject.name + " です.");
			return;
		}
		DontDestroyOnLoad(this.gameObject);
	}
}
/*********************
* シングルトンクラス 
* 継承して実装すると
* シングルトンとして
* 使用できます
/*********************/
