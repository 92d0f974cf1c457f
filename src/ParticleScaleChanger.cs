/*
 * Enlarges a particle system while an active Cube is inside this trigger, and can shrink it away.
 * The trigger callbacks set warningFlag, Update turns it into either the default or a doubled
 * start size, and GraduallySmall sets isShrinking so that Update stops overriding the shrink.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ParticleScaleChanger : MonoBehaviour {

    [SerializeField]
    private ParticleSystem particle;

    private float defaultSize;

    private bool isShrinking;

    [HideInInspector]
    public bool warningFlag;

    // Use this for initialization
    void Start()
    {
        defaultSize = particle.startSize;
    }

    // Update is called once per frame
    void Update()
    {
        if (isShrinking)
        {
            return;
        }

        if (warningFlag)
        {
            particle.startSize = defaultSize * 2;
        }
        else
        {
            particle.startSize = defaultSize;
        }
    }

    void OnTriggerStay(Collider other)
    {
        if (other.gameObject.tag == "Cube")
        {
            Cube cube = other.gameObject.GetComponent<Cube>();
            if (cube.cubeState == Cube.CubeState.active || cube.cubeState == Cube.CubeState.active_start || cube.cubeState == Cube.CubeState.active_touch)
            {
                warningFlag = true;
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag == "Cube")
        {
            // Any Cube leaving clears the flag, even if another is still inside. A remaining
            // active Cube sets it again on its next OnTriggerStay.
            warningFlag = false;
        }
    }

    public IEnumerator GraduallySmall()
    {
        isShrinking = true;

        while (0 < particle.startSize)
        {
            // At 5 units per second, a start size of 1 reaches zero in about 0.2 s. The
            // ParticleSystem component is then destroyed.
            particle.startSize -= 5.0f * Time.deltaTime;
            yield return new WaitForSeconds(Time.deltaTime);
        }

        Destroy(particle);
    }
}
