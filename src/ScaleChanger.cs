/*
 * Scales a target object up by 1.2 while an active Cube is inside this trigger, and can shrink it
 * down over time. The trigger callbacks set warningFlag and Update applies the matching scale.
 * GraduallySmall sets graduallyFlag so that Update stops overriding the shrink.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ScaleChanger : MonoBehaviour {

    private Vector3 defaltScale;

	private bool graduallyFlag;

	[HideInInspector]
	public bool warningFlag;

    [SerializeField]
	private GameObject targetObj = null;
	
	// Use this for initialization
	void Start () 
	{
	    defaltScale = targetObj.transform.localScale;	
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (graduallyFlag) {
			return;
		}
		
		if ( warningFlag ) 
		{
	        targetObj.transform.localScale = defaltScale * 1.2f;
		} else 
		{
	        targetObj.transform.localScale = defaltScale;
		}
	}
	
	void OnTriggerStay( Collider other ) 
    {
		if (other.gameObject.tag == "Cube") 
        {
			Cube cube = other.gameObject.GetComponent<Cube>();
			if ( cube.cubeState == Cube.CubeState.active || cube.cubeState == Cube.CubeState.active_start || cube.cubeState == Cube.CubeState.active_touch ) 
			{
				warningFlag = true;
			}
		}
	}
	
	void OnTriggerExit( Collider other ) 
	{
		if ( other.gameObject.tag == "Cube" ) 
		{
			warningFlag = false;
		}
	}

	public IEnumerator GraduallySmall () 
	{
		graduallyFlag = true;
		
		// Each axis loses 1 unit per second until x is 0.05 or less. From a scale of 1 this takes
		// about 0.95 s, and the object is left in place.
		while ( 0.05f < targetObj.transform.localScale.x ) 
		{
			targetObj.transform.localScale -= Vector3.one * Time.deltaTime;
			yield return new WaitForSeconds( Time.deltaTime );
		}
	}
}
