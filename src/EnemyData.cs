/*
 * Token data for an enemy, with the rotation flag off by default.
 */
using UnityEngine;

[System.Serializable]
public class EnemyData : TokenData{

    public bool isRotate = false;
}
