// Stand-in for the Unity engine's Ray, RaycastHit and Plane.
using System.Globalization;

namespace UnityEngine
{
    public struct Ray
    {
        Vector3 m_Origin;
        Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }
        public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Origin: {0}, Dir: {1}", m_Origin, m_Direction);
        }
    }

    public struct RaycastHit
    {
        internal Vector3 m_Point;
        internal Vector3 m_Normal;
        internal float m_Distance;
        internal Collider m_Collider;

        /// <summary>
        /// Only point is exposed here; Unity's RaycastHit also offers normal, distance and
        /// collider, which this stub stores in fields but gives no properties.
        /// </summary>
        public Vector3 point { get { return m_Point; } set { m_Point = value; } }
    }

    // A plane: the points p with Dot(normal, p) + distance == 0; positive distances lie on the normal's side.
    public struct Plane
    {
        Vector3 m_Normal;
        float m_Distance;

        public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
        public float distance { get { return m_Distance; } set { m_Distance = value; } }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "(normal:{0}, distance:{1:F1})", m_Normal, m_Distance);
        }
    }
}
