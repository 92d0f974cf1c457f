/*
 * Base component that caches its Body child, Rigidbody and Renderer in Awake, falling back to this
 * object or the first match among its children. It also offers empty lifecycle methods for
 * subclasses plus static prefab and layer helpers.
 */
using UnityEngine;

public class Token : MonoBehaviour
{

	protected const string PREFAB_TOKEN_PATH = "Prefabs/Tokens/";

	[HideInInspector]
	public Rigidbody rigid;							// Rigidbody
	[HideInInspector]
	public Renderer rend;							// Renderer
	[HideInInspector]
	public GameObject body;                            // Tokenゲームオブジェクト

	public static GameObject GetPrefab(
			GameObject prefab,
			string name)
	{
		GameObject go = prefab;

		// The object cast tests for a real null reference and bypasses Unity's overloaded null
		// check, so only a missing argument triggers loading from Resources under Prefabs/Tokens/.
		if ((object)prefab == null)
		{
			go = Resources.Load (PREFAB_TOKEN_PATH + name) as GameObject;
			prefab = go;
		}
		return go;
	}
		
	protected virtual void Awake () {
		// Body を取得しておく
		Transform tfChild = transform.FindChild ("Body");
		if (tfChild != null){
			body = tfChild.gameObject;
		} else {
			body = gameObject;
		}
		// Rigidbody を取得しておく
		rigid = GetComponent<Rigidbody>();
		if( rigid == null )
		{
			Rigidbody[] rbList = GetComponentsInChildren<Rigidbody>();
			if( rbList != null && rbList.Length > 0 )
			{
				rigid = rbList[0];
			}
		}

		// Renderer を取得しておく
		rend = GetComponent<Renderer> ();
		if( rend == null )
		{
			Renderer[] rendList = GetComponentsInChildren<Renderer>();
			if( rendList != null && rendList.Length > 0 )
			{
				rend = rendList[0];
			}
		}
	}
	// Use this for initialization
	protected virtual void Start () {

	}

	// Update is called once per frame
	protected virtual void Update () {

	}
		
	protected virtual void FixedUpdate () {

	}
		
	public static void setLayerAllChildren (Transform tf, int layer) {
		// 呼ばれた自分の場所layerを書き換える
		tf.gameObject.layer = layer;

		// The recursion covers the whole hierarchy below tf.
		foreach (Transform child in tf) {
			setLayerAllChildren (child, layer);
		}
	}
		




}
