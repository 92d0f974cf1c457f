/*
 * Halves the enemy's speed in each frame where an active cube stays inside this trigger. Update
 * restores the speed saved in Start, so the slowdown lasts only while OnTriggerStay keeps firing.
 */
using UnityEngine;

public class EnemySpeedChanger : MonoBehaviour {
	public Enemy enemy;

	private float defaultSpeed;
	private bool isInArea;

	void Start () {
		defaultSpeed = enemy.speed;
	}
	
	void Update () {
		enemy.speed = defaultSpeed;
	}

	void OnTriggerStay(Collider other)
	{
		if (other.gameObject.tag == "Cube")
		{
			var cube = other.gameObject.GetComponent<Cube> ();
			if (cube.cubeState == Cube.CubeState.active || cube.cubeState == Cube.CubeState.active_start || cube.cubeState == Cube.CubeState.active_touch) {
				enemy.speed = defaultSpeed * 0.5f;
			}
		}
	}
}
