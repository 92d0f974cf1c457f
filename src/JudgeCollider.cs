using UnityEngine;

public class JudgeCollider : MonoBehaviour
{
	[HideInInspector]
	public bool isInCollider = true;

	/// <summary>
	/// Reports whether this object currently overlaps a "CollisionBox"; starts true.
	/// </summary>
	void OnTriggerEnter(Collider other) {
		if( other.gameObject.tag.Equals( "CollisionBox" ) )
		{
			isInCollider = true;
		}
	}

	void OnTriggerExit(Collider other) {
		if( other.gameObject.tag.Equals( "CollisionBox" ) )
		{
			isInCollider = false;
		}
	}
}
