/*
 * Base class shared by the ball, character and content creators, holding the prefab list, the data
 * list and the parent for spawned objects. Awake sets the stage-maker flag. Subclasses call
 * InitVirtual to record their tag and resource folder, then use StartAfterCubeCreated to delay
 * spawning. ChangeModel cycles scene objects through the prefabs in that folder. NextMaterial
 * cycles within a family of materials.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.Events;

public class Creator<T>: MonoBehaviour {
	public List<GameObject> objs;
	public List<T> datas;
	public T data;
	public GameObject parentObj;

	protected bool isStageMaker;
	protected string tagName = string.Empty;
	protected string dirName = string.Empty;
	protected List<string> prefab_names = new List<string>();

	protected virtual void Awake()
	{
        var gameController = GameObject.FindGameObjectWithTag ("GameController");
		if (gameController != null && gameController.GetComponent<StageMaker> () != null) {
			isStageMaker = true;
		}
	}

    /// <summary>
    /// Polls the static cube flag every 0.2 seconds and runs the callback once it is set.
    /// </summary>
    protected IEnumerator StartAfterCubeCreated(UnityAction create)
    {
        while (!CubeCreator.isFinishCreateCube)
        {
            yield return new WaitForSeconds(0.2f);
        }
        create();
        yield return null;
    }

    protected void InitVirtual(string tag, string dir)
    {
		tagName = tag;
		dirName = dir;
		prefab_names = new List<string>();
		GameObject[] prefabs = Resources.LoadAll<GameObject>(dir);
		foreach (var prefab in prefabs)
		{
		prefab_names.Add (prefab.name);
		}
	}
	public virtual void ChangeModel(bool isChange = true)
	{
		string name = string.Empty;
		GameObject[] objects = GameObject.FindGameObjectsWithTag(tagName);
		// Only the last object's name survives this loop, so all tagged objects are switched to
		// the model after that one.
		foreach (GameObject obj in objects)
		{
			name = obj.name.Split ('(')[0];
		}
		for (var i = 0 ; i < prefab_names.Count; i++)
		{
			if (prefab_names[i].Equals(name)) {
				// A change from the last prefab wraps to the first; an add keeps the current one.
				if (isChange && i >= prefab_names.Count - 1) {
					name = prefab_names [0];
				} else {
					if (isChange) {
						name = prefab_names [i + 1];
					} else {
						name = prefab_names [i];
					}
				}
				break;
			}
		}
		// With no tagged objects the name stays empty and the first prefab is used.
		if (name.Length == 0 && prefab_names.Count > 0) {
			name = prefab_names [0];
		}
		// A change replaces each object in place; otherwise a single new object is added.
		if (isChange && objects.Length > 0) {
			foreach (GameObject obj in objects)
			{
				var newObj = Instantiate(Resources.Load(dirName + name) as GameObject);
				// Content and Target objects keep the prefab's own pose instead of the old
				// object's.
				if (!new List<string>(){"Content", "Target"}.Contains(newObj.tag))
				{
					newObj.transform.localPosition = obj.transform.localPosition;
					newObj.transform.localRotation = obj.transform.localRotation;
				}
				newObj.name = newObj.name.Split ('(')[0];
				newObj.transform.SetParent(parentObj.transform, false);
				Destroy (obj);
			}
		} else {
			var newObj = Instantiate(Resources.Load(dirName + name) as GameObject);
			newObj.name = newObj.name.Split ('(')[0];
			newObj.transform.SetParent(parentObj.transform, false);
		}
	}

	/// <summary>
	/// Strips any "(" suffix, then walks the keys in enumeration order. For keys Billiard_1,
	/// Billiard_2, Bowling_1 and mat "Billiard_2 (Instance)", no later Billiard key follows, so it
	/// wraps to Billiard_1. It returns null when no key shares the part before "_".
	/// </summary>
	public Material NextMaterial(Dictionary<string, Material> materials, string mat)
	{
		mat = mat.Split ('(')[0];
		
		string matFirst = string.Empty;
		bool isFound = false;
		foreach (var key in materials.Keys)
		{
			if(matFirst.Length == 0 && key.Split ('_')[0].Trim() == mat.Split ('_')[0].Trim()){
				matFirst = key.Trim ();
			}
			if(isFound){
				if (key.Split ('_')[0].Trim() == mat.Split ('_')[0].Trim ()) {
					return materials[key.Trim ()];
				}
			} else {
				isFound = key.Trim () == mat.Trim ();
			}
		}
		if (matFirst.Length > 0) {
			return materials[matFirst];
		} else {
			return null;
		}
	}
}
