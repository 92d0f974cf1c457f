/*
 * Applies saved ItemData scale to the item. With no data, it records model name, position,
 * rotation, scale and rounded mass.
 */
using UnityEngine;

public class ItemToken : Token
{
    public ItemData data;

    protected override void Start()
    {
        base.Start();

        if(data != null) {
			transform.localScale = VectorBuilder.BuildV3(data.scale);
        } else {
            SetObjectData();  
        }
    }

	public void SetObjectData()
	{
		if (data == null) {
			data = new ItemData ();
		}
		// The model is the object name up to its first space.
		data.model = gameObject.name.Split(' ')[0];
		data.position = VectorBuilder.ToString(gameObject.transform.localPosition);
		data.euler = VectorBuilder.ToString(gameObject.transform.localRotation.eulerAngles);
		data.scale = VectorBuilder.ToString(gameObject.transform.localScale);
		if (rigid != null) {
			data.mass = Mathf.RoundToInt(rigid.mass);
		}
	}
}
