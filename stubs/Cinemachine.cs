// Stand-in for the Cinemachine package, which no registry serves: the virtual cameras only hold
// their priority and targets; a target group keeps itself at the weighted centre of its members.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public int Priority = 10;
        public Transform m_LookAt;
        public Transform m_Follow;
    }

    public class CinemachineTargetGroup : MonoBehaviour
    {
        public struct Target
        {
            public Transform target;
            public float weight;
            public float radius;
        }

        public List<Target> m_Targets = new List<Target>();

        public void AddMember(Transform t, float weight, float radius) => m_Targets.Add(new Target { target = t, weight = weight, radius = radius });
        public void RemoveMember(Transform t) => m_Targets.RemoveAll(m => m.target == t);

        void Update()
        {
            float weights = m_Targets.Sum(m => m.weight);
            if (weights > 0)
            {
                transform.position = m_Targets.Aggregate(Vector3.zero, (sum, m) => sum + m.target.position * m.weight) / weights;
            }
        }
    }
}
