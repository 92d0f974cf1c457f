/*
 * Loads a particle prefab from Resources, places it stopped in front of the main camera, and Show
 * plays it either at once or after a delay. If the prefab has a death sub-emitter, the fire-flower
 * type picks that emitter's material, and the heart type also gets a zero start rotation and a
 * small spin. Every frame the particle count is checked, and a fire-flower sound plays when it
 * drops.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

public class StarFlash : MonoBehaviour
{
	private const string Dir = "Prefabs/Particles/";
    private const string MaterialDir = "Materials/Effect/";
    public const string FFTYPE_BALL    = "Flash_Ball";
    public const string FFTYPE_HEART   = "Flash_Heart";
    public const string FFTYPE_BONE    = "Flash_Bone";

    /// <summary>
    /// Extra depth added on top of the camera's local z.
    /// </summary>
    private const float offsetZ = 15;

    [HideInInspector]
	public ParticleSystem particleSys = null;

    private int particleCount = 0;
    private bool isPlayFireSE = false;

    /// <summary>
    /// Create the particle.
    /// </summary>
    /// <param name="name">Name.</param>
    /// <param name="fireFlowerType">火花のタイプ</param>
    public static StarFlash CreateParticle( string name, string fireFlowerType="")
	{
		var prefab = Resources.Load(Dir + name) as GameObject;
		GameObject obj = Instantiate(prefab);
		var ff = obj.GetComponent<StarFlash> ();
		ff.particleSys = obj.GetComponent<ParticleSystem> ();

        if (ff.particleSys.subEmitters.death0 != null)
        {
            Renderer renderer = ff.particleSys.subEmitters.death0.GetComponent<ParticleSystem>().GetComponent<Renderer>();
            // With an empty type, or a material that fails to load, the prefab's own material is
            // kept.
            if(renderer != null && 0 < fireFlowerType.Length)
            {
                string materialPath = MaterialDir + fireFlowerType;
                Material material = Resources.Load<Material>(materialPath);
                if (material != null)
                {
                    renderer.material = material;
                }
            }

            if (FFTYPE_HEART == fireFlowerType)
            {
                ff.particleSys.subEmitters.death0.startRotation = 0;
                var rotationOverLifetime = ff.particleSys.subEmitters.death0.rotationOverLifetime;
                // The curve is in radians: ±30 degrees is about ±0.524.
                rotationOverLifetime.z = new ParticleSystem.MinMaxCurve(-30.0f / 180.0f * Mathf.PI, 30.0f / 180.0f * Mathf.PI);
            }
        }

        obj.transform.SetParent (Camera.main.transform, false);
        // The new z is the prefab's z plus the camera's local z plus 15, so a prefab at 0 with the
        // camera at -10 gives 5.
        obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, obj.transform.localPosition.y, obj.transform.localPosition.z + Camera.main.transform.localPosition.z + offsetZ);
        // The effect stays stopped, so nothing shows until Show is called.
        ff.particleSys.Stop ();
		return ff;
    }

    /// <summary>
    /// カウント0秒になったら、花火SEを鳴らすメソッド
    /// </summary>
    void Update()
    {
        if (gameObject.GetComponent<ParticleSystem>().subEmitters.death0 != null)
            PlaySEForFireFlower();
	}

    public void Show(float delayTime = 0)
    {
        // A zero or negative delay plays at once.
        if (0 < delayTime)
        {
            StartCoroutine(WaitAnyScond(delayTime));
        }
        else
        {
            gameObject.GetComponent<ParticleSystem>().Play();
        }
    }

    IEnumerator WaitAnyScond(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        gameObject.GetComponent<ParticleSystem>().Play();
    }


    /// <summary>
    /// カウント0秒になったら、花火SEを鳴らすメソッド
    /// </summary>
    private void PlaySEForFireFlower()
    {
        int currentCount = gameObject.GetComponent<ParticleSystem>().particleCount;
        // A drop in count, for example from 40 to 25, means particles died and plays the sound
        // once in that frame. A rise only updates the stored count.
        if (particleCount > currentCount)
        {
            particleCount = currentCount;
            isPlayFireSE = true;
        }
        else
        {
            particleCount = currentCount;
        }
        if (isPlayFireSE)
        {
            SoundMgr.playSE("SE_fire_flower");
            isPlayFireSE = false;
        }
    }
}
