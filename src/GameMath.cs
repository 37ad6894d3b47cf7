using UnityEngine;

public partial class Game : Photon.MonoBehaviour
{
    // Distances are looked up in a table with 10 cm resolution

    public static float deltaTimeFactor
    {
        get
        {
            // Frame time relative to 60 fps, for example 1.0 at 16.7 ms and 2.0 at 30 fps.
            return deltaTime / (1.0f / 60.0f);
        }
    }

    public static float deltaTime
    {
        get
        {
            return Time.deltaTime;
        }
    }

    public float distToRunTo(Stick stick)
    {
        return distance(stick.pos3d.x, stick.pos3d.z, stick.runTo.x, stick.runTo.z);
    }

    private float distToRunTo(int who)
    {
        // With no stick (-1), 0 is returned, so callers treat it as arrived.
        if (who == -1)
        {
            return 0.0f;
        }
        return distToRunTo(stick[who]);
    }

    public float dist2Sticks(Stick who, Stick check)
    {
        return distance(who.pos3d.x, who.pos3d.z, check.pos3d.x, check.pos3d.z);
    }

    private float dist2Sticks(int who, int check)
    {
        return dist2Sticks(stick[who], stick[check]);
    }

    public float distToBall(int who)
    {
        return distToBall(stick[who]);
    }

    public float distToBall(Stick who)
    {
        return distance(who.pos3d.x, who.pos3d.z, ball.x, ball.z);
    }

    public float distToPos(Stick who, Vector3 pos)
    {
        return distance(who.pos3d.x, who.pos3d.z, pos.x, pos.z);
    }

    void InitDistanceTable()
    {
        distanceTable = new float[distanceTableSize, distanceTableSize];
        for (int x = 0; x < distanceTableSize; x++)
        {
            for (int z = 0; z < distanceTableSize; z++)
            {
                distanceTable[x, z] = new Vector2(x * 0.1f, z * 0.1f).magnitude;
            }
        }
    }

    public float distance(float x1, float z1, float x2, float z2)
    {
        // Differences are cut to 0.1 steps; beyond 44.9 on x, both axes clamp and return the max
        // (~63.5).
        int max = distanceTableSize - 1;
        int indexX = Mathf.Min((int)(Mathf.Abs(x1 - x2) * 10), max);
        int indexZ = Mathf.Min((int)(Mathf.Abs(z1 - z2) * 10), max);
        if (indexX == max)
        {
            indexZ = max;
        }
        return distanceTable[indexX, indexZ];
    }

    public float rnd(float min, float max)
    {
        return Random.Range(min, max);
    }

    public int rnd(int min, int max)
    {
        return Random.Range(min, max);
    }

    public float CCRANDOM_0_1()
    {
        return Random.Range(0.0f, 1.0f);
    }

    public float CCRANDOM_MINUS1_1()
    {
        return Random.Range(-1.0f, 1.0f);
    }

    private float CC_DEGREES_TO_RADIANS(float deg)
    {
        return deg * Mathf.Deg2Rad;
    }
}
