/*
 * Token data for a character, with the rotation flag on by default.
 */
using UnityEngine;

[System.Serializable]
public class CharactorData : TokenData {

    public bool isRotate = true;
}
