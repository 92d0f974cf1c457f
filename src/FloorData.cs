/*
 * Floor token whose constructor sets a default type, a position 15 below the origin and a scale of
 * 2.5 on x and z.
 */
using UnityEngine;

[System.Serializable]
public class FloorData : TokenData {

    public FloorData() {
        this.type = "jimen";
        this.position = "0,-15,0";
        this.scale = "2.5,1,2.5";
    }

}
