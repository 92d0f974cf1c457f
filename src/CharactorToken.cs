/*
 * Keeps a character's CharactorData in step with its scene object. On Start, loaded data sets the
 * scale and rigidbody mass. Without data, SetObjectData builds it from the object's name,
 * transform and rigidbody.
 */
using UnityEngine;

public class CharactorToken : Token
{
    //**********************************************************
    // Parameter(Fields)
    //**********************************************************
	public CharactorData data;
	
	
	//**********************************************************
	// Start
	//**********************************************************
	protected override void Start ()
	{
        base.Start();

		if(this.data!=null)
		{
			this.transform.localScale = VectorBuilder.BuildV3(data.scale);
			this.rigid.mass = this.data.mass;
		}
		else
		{
            this.SetObjectData();
		}
	}
	
	public void SetObjectData()
	{
        // The model is the object name up to the first space (" ("[0] is the space character), so
        // "Lion (2)" gives "Lion".
        string model = this.gameObject.name.Split(" ("[0])[0];

        if (this.data == null)
        {
            // Default speeds are set only when there is no data; for example Lion gets 80 and any
            // unlisted model gets 50. Existing data keeps its speed but has its model, transform
            // and mass refreshed.
            this.data = new CharactorData();
            
            switch (model)
            {
                case "Flamingo":
                case "Elephant":
                    this.data.speed = 0;
                    break;
                case "Giraffe":
                case "Panda":
                    this.data.speed = 30;
                    break;
                case "Lion":
                    this.data.speed = 80;
                    break;
                case "DogShiba":
                case "DogShibaBorn":
                case "Rooster":
                case "WhiteBear":
                    this.data.speed = 100;
                    break;
                default:
                    this.data.speed = 50;
                    break;
            }
        }

        this.data.model = model;
        // Transform values are stored as VectorBuilder strings; Start turns the scale back into a
        // vector with BuildV3.
        this.data.position = VectorBuilder.ToString(this.gameObject.transform.localPosition);
        this.data.euler = VectorBuilder.ToString(this.gameObject.transform.localRotation.eulerAngles);
        this.data.scale = VectorBuilder.ToString(this.gameObject.transform.localScale);

        if (this.rigid != null)
        {
            // Mass is stored rounded to a whole number, so 1.6 becomes 2.
            this.data.mass = Mathf.RoundToInt(this.rigid.mass);
        }
	}
}
