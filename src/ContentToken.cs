/*
 * Keeps a content object's ContentData in step with its scene object and handles its animation
 * poses. On Start, loaded data sets scale and mass and replays a stored pose; without data,
 * SetObjectData captures them from the object. ChangeMotion sets the animator's "status" pose,
 * attaches the matching item prefab through SetItem, and briefly switches off physics contacts
 * while the pose changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ContentToken : Token
{
    //**********************************************************
    // Parameter(Consts)
    //**********************************************************
    public const string ITEM_DIR = "Prefabs/ContentItems/";
    

    //**********************************************************
    // Parameter(Fields)
    //**********************************************************
    [HideInInspector] public string setItemName = string.Empty;
    public ContentData data;
	
	
	//**********************************************************
	// Start
	//**********************************************************
	protected override void Start ()
	{
        base.Start();

		if(this.data!=null)
		{
			this.gameObject.transform.localScale = VectorBuilder.BuildV3(data.scale);
            this.rigid.mass = this.data.mass;

			// A pose of zero or more is replayed; a negative value means none was stored.
			if(this.data.pose>=0)
			{
                StartCoroutine(this.ChangeMotion(data.pose));
			}
		}
		else
		{
			SetObjectData();
		}
	}

	
	/// <summary>
	/// A negative pose steps to the next one and wraps around. Example: status 2 with 3 animation
	/// clips gives 3, which is not below 3, so the pose becomes 0.
	/// </summary>
	public IEnumerator ChangeMotion(int pose = -1)
	{
		var animator = GetComponent<Animator>();
		if(animator != null)
		{
			if(pose < 0)
			{
                pose = animator.GetInteger("status") + 1;
                if (pose >= animator.runtimeAnimatorController.animationClips.Length)
                {
                    pose = 0;
                }
            }

			animator.SetInteger("status", pose);
            this.SetItem(pose);
			
			// Waits 0.02 s after setting the pose before switching the colliders off.
			yield return new WaitForSeconds(0.02f);
			
			// For 0.5 s the body is kinematic and its colliders are off, so the pose change does
			// not push nearby objects. Afterwards each collider that was on is turned on again; one
			// already off (e.g. by an earlier change still running) is left to that change.
			var isKinematicChange = false;
            if (!this.rigid.isKinematic)
            {
                isKinematicChange = true;
                this.rigid.isKinematic = true;
            }

            Collider[] cols = this.GetComponentsInChildren<Collider>();
            bool[] enables = new bool[cols.Length];
            for (int i = 0; i < cols.Length; i++) 
            {
                Collider col = cols[i];
                enables [i] = col.enabled;
                col.enabled = false;
            }

            yield return new WaitForSeconds(0.5f);

            for (int i = 0; i < cols.Length; i++) 
            {
                Collider col = cols[i];
                if (enables [i])
                {
                    col.enabled = true;
                }
            }
			
			// Makes the body non-kinematic again only if this call was the one that made it
			// kinematic.
			if(isKinematicChange)
            {
                this.rigid.isKinematic = false;
            }
		}
	}
	
	public void SetObjectData()
	{
		if (this.data == null)
        {
            this.data = new ContentData();
        }
		
		// The model is the object name up to the first space, so "Chair (1)" gives "Chair".
		this.data.model = this.gameObject.name.Split(" ("[0])[0];
		this.data.position = VectorBuilder.ToString(this.gameObject.transform.localPosition);
		this.data.euler = VectorBuilder.ToString(this.gameObject.transform.localRotation.eulerAngles);
		this.data.scale = VectorBuilder.ToString(this.gameObject.transform.localScale);

        if (this.rigid != null)
        {
            this.data.mass = Mathf.RoundToInt(this.rigid.mass);
        }
		
		// A pose is saved only for models whose names contain a figure name. Others keep whatever
		// pose the data already had.
		foreach(string figureName in Const.FIGURE_NAMES)
		{
			if(this.data.model.Contains(figureName))
			{
				var animator = this.gameObject.GetComponent<Animator>();
				if(animator != null)
				{
					this.data.pose = animator.GetInteger("status");
				}
				break;
			}
		}
	}


	private void SetItem(int pose)
	{
        // Removes the item attached by the previous pose, found by its stored child name.
        if (this.setItemName.Length > 0)
        {
            Transform item = this.transform.FindChild(this.setItemName);
            if (item != null)
            {
                Destroy(item.gameObject);
            }
        }
        this.setItemName = string.Empty;

        // A pose with no entry in CONTENT_ITEM_NAMES leaves the object without an item.
        if (Const.CONTENT_ITEM_NAMES.ContainsKey(pose))
        {
            this.setItemName = Const.CONTENT_ITEM_NAMES[pose];
        }

        if (this.setItemName.Length > 0)
        {
            GameObject setItem = Resources.Load(ContentToken.ITEM_DIR + this.setItemName) as GameObject;
            if (setItem != null)
            {
                setItem = Instantiate(setItem);
                setItem.transform.localPosition = this.transform.localPosition;
                setItem.transform.localRotation = this.transform.localRotation;
                setItem.transform.localScale = this.transform.localScale;
                // Cuts the name at "(", so "Hat(Clone)" becomes "Hat". It then equals setItemName,
                // and the next SetItem can find it with FindChild.
                setItem.name = setItem.name.Split("("[0])[0];

                // Passing true keeps the item's world transform as it was when set above.
                setItem.transform.SetParent(this.transform, true);

                var animator = setItem.GetComponent<Animator>();
                if (animator != null)
                {
                    // The item's own animator gets the same status value as its owner.
                    animator.SetInteger("status", pose);
                }
            }
            else
            {
                // If the prefab cannot be loaded, the name is cleared so no child is searched for
                // next time.
                this.setItemName = string.Empty;
            }
        }
    }
}
