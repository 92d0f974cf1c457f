using UnityEngine;

public class JudgeCollider : MonoBehaviour
{
	[HideInInspector]
	public bool isInCollider = false;

	/// <summary>
	/// Reports whether this object currently overlaps a "CollisionBox".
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
