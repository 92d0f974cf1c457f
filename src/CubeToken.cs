/*
 * Holds a cube's child object, mesh renderer and box collider, all looked up in Awake.
 */
using UnityEngine;

public class CubeToken : Token 
{
    [HideInInspector]
    public const string PREFAB_NAME = "Cube";
    [HideInInspector]
    public const string PREFAB_PATH = "Prefabs/Tokens/Cube";

    [HideInInspector]
    public GameObject sphere;
    [HideInInspector]
    public BoxCollider col;
    [HideInInspector]
    public MeshRenderer mr;

    protected override void Awake()
    {
        base.Awake();
        foreach (Transform child in transform)
        {
            // The loop keeps the last child, so the cube needs exactly one child for sphere to be
            // that object.
            sphere = child.gameObject;
        }
        mr = GetComponent<MeshRenderer>();
        col = GetComponent<BoxCollider>();
    }
}
