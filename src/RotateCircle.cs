/*
 * Spins a UI element about its z axis in response to vertical single-touch drags, with inertia and
 * optional angle limits. Move, run from Update, adds the drag distance to the pending rotation
 * diffZ. Rotate, run from FixedUpdate, applies part of diffZ each step and subtracts what it
 * applied. autoRotate instead spins at a fixed rate, and AutoRotate tweens to a given angle.
 */
using System.Collections.Generic;
using UnityEngine;

public class RotateCircle : MonoBehaviour
{
    [SerializeField]
    private float speed;

    private float diffZ;

    [HideInInspector]
    public RectTransform rectTF;

    private float angle;

    [HideInInspector]
    public List<float> stopAngles;

    public bool autoRotate;

    [SerializeField]
    private RectTransform touchAreaRT;
    
    public bool useControll = true;

    [HideInInspector]
    public float leftControllPoint = -1,
                 rightControllPoint = -1;

    public bool isRotate = true;
    
    [HideInInspector]
    public SingleTouch touch = new SingleTouch();

	// Use this for initialization
	void Awake () 
    {
        rectTF = GetComponent<RectTransform>();

        if (speed == 0)
        {
            // When no speed is set, it scales with the element's width: a width of 800 gives 0.4.
            speed = rectTF.rect.width * 0.0005f;
        }
        stopAngles = new List<float>();

        touch.SetTouchRectTF( touchAreaRT );
	}
	
    // Update is called once per frame
    void Update()
    {
        if (!autoRotate)
        {
            if (isRotate && MyTouch.IsSingleTouch())
            {
                Move();
            }
            
        }
        else
        {
            transform.Rotate(transform.forward, 20.0f * Time.deltaTime);
        }
    }

	// Update is called once per frame
	void FixedUpdate () 
    {
        if (isRotate)
        {
            Rotate();
        }
	}

    void Move()
    {
        touch.Set();

        if (touch.Begin(MyTouch.SINGLE_TOUCH))
        {
            diffZ = 0;
            // A new touch cancels any running AutoRotate tween and any leftover inertia, so the
            // finger takes over.
            if (0 < iTween.Count(gameObject))
            {
                iTween.Stop(gameObject);
            }
        }
        else if (touch.Move(MyTouch.SINGLE_TOUCH))
        {
            diffZ += touch.diffPos.y * 0.2f * speed;
        }
        else if (touch.Up(MyTouch.SINGLE_TOUCH))
        {
            // Releasing the touch adds a larger share than each drag step does, which gives a
            // fling.
            diffZ += touch.diffPos.y * 1.5f * speed;
        }
    }

    void Rotate()
    {
        if (diffZ != 0)
        {
            angle = rectTF.localRotation.eulerAngles.z;

            // Lerp from zero with t = Time.deltaTime yields diffZ * 5 * deltaTime. With diffZ 10
            // and a 0.02 step, 1 degree is applied and 9 remain, so the motion eases out.
            Vector3 rotateAngle = Vector3.Lerp(Vector3.zero, new Vector3(0, 0, diffZ) * 5, Time.deltaTime);

            if ( this.useControll )
            {
                // A value of -1 disables a limit. Past the right limit, negative rotation is
                // clamped to the remaining distance, and it stops once within 0.1 degree.
                if ( rightControllPoint != -1 && rightControllPoint <= angle && rotateAngle.z < 0)
                {
                    float diff = Util.Difference(angle, rightControllPoint);
                    if ( 0.1f > diff ) 
                    {
                        diffZ = 0;
                        return;
                    }
                    if ( rotateAngle.z < -diff )
                    {
                        rotateAngle.z = -Mathf.Floor(diff);
                    }
                }
                if ( leftControllPoint != -1 && leftControllPoint >= angle && rotateAngle.z > 0)
                {
                    float diff = Util.Difference(angle, leftControllPoint);
                    if ( 0.1f > diff ) 
                    {
                        diffZ = 0;
                        return;
                    }
                    if ( diff < rotateAngle.z )
                    {
                        rotateAngle.z = Mathf.Floor(diff);
                    }
                }
            }

            transform.Rotate(rotateAngle);

            diffZ -= rotateAngle.z;

            // Tiny remainders are dropped so that Rotate stops running.
            if (diffZ < 0.1f && -0.1f < diffZ)
            {
                diffZ = 0;
            }
        }
    }

    public void PutChildObjInOval(GameObject obj, float angle, bool isStop = true)
    {
        Util.PutInOval(obj, angle, rectTF.rect);

        if (isStop)
        {
            stopAngles.Add(angle);
        }
    }

    public void AutoRotate(float angle, float speed = 5.0f)
    {
        // Pending inertia is cleared so that Rotate does not fight the tween.
        diffZ = 0;

        iTween.RotateTo(gameObject, iTween.Hash("z", angle, "speed", speed, "easeType", iTween.EaseType.easeOutCubic));
    }

    public void ResetDiffZ()
    {
        diffZ = 0;
    }
}
