/*
 * Moves the camera in one of two modes: TransformTo eases position and rotation toward a target
 * transform, and Follow tracks a GameObject with fixed offsets. Each call clears the other mode.
 * While following, movement along x or z stops whenever the matching boundary object's renderer
 * bounds touch the view frustum. Field of view is chosen from the screen aspect ratio every frame,
 * and Reset returns to basePos and the rotation saved in Awake.
 */
using UnityEngine;

public class CameraMove : MonoBehaviour
{

    public GameObject follow;
    public GameObject maxLeft;
    public GameObject maxRight;
    public GameObject maxBottom;
    public GameObject maxTop;
    public Transform transformTo;
    float transformTimer = 0;
    float shiftX = 0;
    float camY = 30;
    float camZ = -10;
    public Vector3 basePos;
    private Quaternion orgRotation;

    void Awake()
    {
        orgRotation = transform.rotation;
    }

    public void Reset()
    {
        follow = null;
        transformTo = null;
        transform.position = basePos;
        transform.rotation = orgRotation;
    }

    public void TransformTo(Transform transformToCam)
    {
        transformTo = transformToCam;
        transformTimer = 0;
        follow = null;
    }

    public void Follow(GameObject go, float shiftXpar, float camHeight, float camDistance)
    {
        follow = go;
        shiftX = shiftXpar;
        camY = camHeight;
        camZ = camDistance;
        transformTo = null;

        // Raises the height by however much the field of view exceeds 10 at the time of the call,
        // e.g. by 1.5 at 11.5.
        float ratio = GetComponent<Camera>().fieldOfView - 10;

        camY += ratio; 
    }



    void Update()
    {

        var ratio = (float)Screen.width / (float)Screen.height;
        // Example: 4:3 (1.33) gives 11.5, 3:2 (1.5) gives 11, and 16:10 (1.6) or wider gives 10.
        if (ratio < 1.35f)
        {
            if (GetComponent<Camera>().fieldOfView != 11.5f)
            {
                this.GetComponent<Camera>().fieldOfView = 11.5f;
            }
        }
        else if (ratio < 1.6f)
        {
            if (GetComponent<Camera>().fieldOfView != 11f)
            {
                this.GetComponent<Camera>().fieldOfView = 11f;
            }
        }
        else
        {
            if (GetComponent<Camera>().fieldOfView != 10f)
            {
                this.GetComponent<Camera>().fieldOfView = 10f;
            }
        }


        if (transformTo != null)
        {
            // The blend factor grows with transformTimer, so the move starts slowly and speeds up.
            // At deltaTimeFactor 1, it reaches 5% per frame after 100 frames.
            transform.position = Vector3.Lerp(transform.position, transformTo.position, 0.05f * transformTimer);
            transform.rotation = Quaternion.Lerp(transform.rotation, transformTo.rotation, 0.04f * transformTimer);
            transformTimer += 0.01f * Game.deltaTimeFactor;
        }
        else
        {
            Vector3 dif = Vector3.zero;
            if (follow != null)
            {
                float destX = follow.transform.position.x;

                float destY = follow.transform.position.y;
                if (destY < 0) destY = 0;
                // The target is 90% of the followed x plus shiftX, camY plus 30% of its height
                // (floored at 0), and camZ plus 60% of its z.
                dif = new Vector3(destX*0.9f, camY + (destY*0.3f) , camZ + follow.transform.position.z*0.6f) - transform.position;
                dif.x += shiftX;



                Plane[] planes = GeometryUtility.CalculateFrustumPlanes(GetComponent<Camera>());
                if (dif.x < 0 && GeometryUtility.TestPlanesAABB(planes, maxLeft.GetComponent<Renderer>().bounds))
                {
                    dif.x = 0;
                }
                else if (dif.x > 0 && GeometryUtility.TestPlanesAABB(planes, maxRight.GetComponent<Renderer>().bounds))
                {
                    dif.x = 0;
                }

                if (dif.z < 0 && GeometryUtility.TestPlanesAABB(planes, maxBottom.GetComponent<Renderer>().bounds))
                {
                    dif.z = 0;
                }

                if (dif.z > 0 && GeometryUtility.TestPlanesAABB(planes, maxTop.GetComponent<Renderer>().bounds))
                {
                    dif.z = 0;
                }
            }

            // Within a squared distance of 0.05 the camera does not move. Beyond it, the camera
            // covers 3.5% of the gap per frame, scaled by deltaTimeFactor. With nothing followed,
            // dif stays zero and the camera holds still.
            if (dif.sqrMagnitude > 0.05f)
            {
                dif *= 0.035f;
                dif *= Game.deltaTimeFactor;
                transform.position += dif;
            }
        }
    }
}
