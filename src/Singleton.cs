/*
 * Lazy per-type MonoBehaviour singleton: Instance finds an active object of type T and caches it
 * until Release or OnDestroy clears it.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour,new()
{
	private static T instance = null;
    public static T Instance
    {
        get
        {
			if(instance == null)
            {
				instance = (T)FindObjectOfType(typeof(T));
				if(instance == null)
				{
					Debug.Log(typeof(T) + " is nothing");
				}
            }

            return instance;
        }
    }


	public void Release()
	{
		Destroy (gameObject);
		instance = null;
	}
	void OnDestroy()
	{
		instance = null;
	}
}
