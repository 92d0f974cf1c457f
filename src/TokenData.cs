/*
 * Fields shared by placed tokens. The creators pass position and euler to VectorBuilder.BuildV3 as
 * comma-separated text, and scale uses the same three-part form.
 */
using UnityEngine;

[System.Serializable]
public class TokenData{

    public string model;
    public float speed = 0;
    public string type = "nomal";
    public string position = "0,0,0";
    public string euler = "0,0,0";
    public string scale = "1,1,1";
    public int mass = 1;
}
