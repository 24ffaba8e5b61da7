// Stand-in for UnityEngine's TrailRenderer (keeps the points its object passed within `time` seconds).
using System.Collections.Generic;

namespace UnityEngine
{
    public class TrailRenderer : Renderer
    {
        [SerializeField] private float m_Time = 5f;

        [System.NonSerialized] private readonly List<Vector3> m_Points = new List<Vector3>();
        [System.NonSerialized] private readonly List<float> m_PointTimes = new List<float>();

        public float time { get { return m_Time; } }

        public void Clear()
        {
            m_Points.Clear();
            m_PointTimes.Clear();
        }

        private void LateUpdate()
        {
            float now = Time.time;
            while (m_PointTimes.Count > 0 && now - m_PointTimes[0] > m_Time)
            {
                m_Points.RemoveAt(0);
                m_PointTimes.RemoveAt(0);
            }
            if (!enabled)
                return;
            Vector3 position = transform.position;
            // The 0.1 spacing is fixed and time has no setter here, while Unity lets both
            // minVertexDistance and time be set.
            if (m_Points.Count == 0 || (position - m_Points[m_Points.Count - 1]).magnitude >= 0.1f)
            {
                m_Points.Add(position);
                m_PointTimes.Add(now);
            }
        }
    }
}
