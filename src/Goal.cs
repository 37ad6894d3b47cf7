using UnityEngine;

/// <summary>
/// Sits on the parent of a goal's "NetBack" collider. When the ball hits the back net, the net
/// bulges outward by the ball's speed and springs back.
/// </summary>
public class Goal : MonoBehaviour
{
    public const float BULGE_PER_SPEED = 0.01f;
    public const float MAX_BULGE = 0.5f;
    public const float SPRING_TIME = 0.5f;

    Transform netBack;
    Vector3 netBackRest;
    float bulge;
    float springTimer;

    void Awake()
    {
        foreach (Transform child in transform)
        {
            if (child.name.StartsWith("NetBack"))
            {
                netBack = child;
                netBackRest = child.localPosition;
                break;
            }
        }
    }

    public void NetHit(Ball ball)
    {
        bulge = Mathf.Min(MAX_BULGE, ball.speed * BULGE_PER_SPEED);
        springTimer = SPRING_TIME;
    }

    void Update()
    {
        if (netBack == null || springTimer <= 0.0f)
        {
            return;
        }
        springTimer = Mathf.Max(0.0f, springTimer - Time.deltaTime);
        // The net is pushed away from the pitch centre (the goal's local x points outward).
        float outward = bulge * springTimer / SPRING_TIME;
        netBack.localPosition = netBackRest + new Vector3(outward, 0.0f, 0.0f);
    }
}
