using UnityEngine;

/// <summary>
/// Base for behaviours needing the CubeMgr on the object tagged "Stage"; Awake fails if that object
/// is absent.
/// </summary>
public class CubeUser : MonoBehaviour {

    protected CubeMgr cubeMgr;

    protected virtual void Awake() {
        cubeMgr = GameObject.FindGameObjectWithTag("Stage").GetComponent<CubeMgr>();
    }

	// Use this for initialization
	protected virtual void Start () {
	    
	}
	
	// Update is called once per frame
	protected virtual void Update () {
        // Subclasses calling base still run on; this return only ends the base body.
        if (Time.timeScale == 0) { 
            return; 
        }
	}

    protected virtual void FixedUpdate() {
        if (Time.timeScale == 0) { return; }
    }
}
