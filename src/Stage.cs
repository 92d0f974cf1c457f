using UnityEngine;
using UnityEngine.UI;

public class Stage : MonoBehaviour
{
    public const float SPEED = 7F;

    public bool canMove = true;
    public bool canZoom = false;
    public float zoomLimit = 10;
    [HideInInspector]
    public bool isMove = false;
    [HideInInspector]
    public bool isBegin = false;

    DoubleTouch touch = new DoubleTouch();

    Vector3 diffPos = Vector3.zero;
    public Vector3 diffV;

    Vector3 cameraPos = Vector3.zero;

    float sumDiffPos = 0;
    public int moveCount;

    void Start()
    {
        moveCount = 0;
    }

    void Update()
    {

#if UNITY_IPHONE || UNITY_ANDROID

        if (!MyTouch.IsTouch() )
        {
            isMove = false;
            diffV = Vector3.zero;
        }

#else

        if (!MyTouch.IsTouch() )
        {
            isMove = false;
            diffV = Vector3.zero;
        }

#endif

        if (MyTouch.IsDoubleTouch() && canMove)
        {
            Move();
        }
    }

    protected virtual void Move()
    {
        touch.Set();

        if (touch.Begin(1))
        {
            isMove = true;
            isBegin = true;
        }
        else if (touch.Move(1))
        {
            if (isMove)
            {
                if (canZoom)
                {
                    MoveCamera();
                }
                RotateCube();
            }
        }
        else if (touch.Up(1))
        {
            isMove = false;
            moveCount++;
        }
    }

    private void RotateCube()
    {
        if (DemoMgr.IsDemo(true))
        {
            return;
        }

        diffPos = new Vector3(
            touch.diffPos.y,
            -touch.diffPos.x,
            touch.diffAngle * 7
        ) * SPEED;

        Quaternion q = Camera.main.gameObject.transform.rotation;
        q = Quaternion.Euler(new Vector3(0, q.eulerAngles.y, 0));

#if UNITY_IPHONE || UNITY_ANDROID

        diffV = Vector3.Slerp(Vector3.zero, q * diffPos, Time.deltaTime);

#else

        diffV = Vector3.Slerp(Vector3.zero, q * diffPos, Time.deltaTime);
#endif

        gameObject.transform.Rotate(diffV, Space.World);
    }

    private void MoveCamera()
    {
        float cameraZ = Camera.main.gameObject.transform.localPosition.z;

        if (cameraPos == Vector3.zero)
        {
            cameraPos = Camera.main.gameObject.transform.localPosition;
        }

        float diffPosZ = touch.diffDistance;

        if (cameraZ > cameraPos.z + zoomLimit && diffPosZ < 0)
        {
        }
        else if (cameraZ < cameraPos.z - zoomLimit && diffPosZ > 0)
        {
        }
        else
        {

#if UNITY_IPHONE || UNITY_ANDROID
            Camera.main.gameObject.transform.localPosition -= Vector3.Slerp(Vector3.zero, new Vector3(0, 0, touch.diffDistance), Time.deltaTime);
#else
                Camera.main.gameObject.transform.localPosition -= Vector3.Slerp(Vector3.zero, new Vector3(0, 0, touch.diffDistance), Time.deltaTime);
#endif

        }
    }
}
