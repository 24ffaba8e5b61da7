// Stand-in for UnityEngine's Animator (a parameter bag that records what the game sets; no clips play).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [SerializeField] private float m_Speed = 1f;

        // Parameters by hash (float, int or trigger flag), the last state played, and IK goals.
        [System.NonSerialized] internal readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        [System.NonSerialized] internal string playedState;
        [System.NonSerialized] internal int playedLayer;
        [System.NonSerialized] internal float playedNormalizedTime;
        [System.NonSerialized] internal readonly Dictionary<AvatarIKGoal, Vector3> ikPositions = new Dictionary<AvatarIKGoal, Vector3>();
        [System.NonSerialized] internal readonly Dictionary<AvatarIKGoal, float> ikPositionWeights = new Dictionary<AvatarIKGoal, float>();
        [System.NonSerialized] internal readonly Dictionary<AvatarIKGoal, Quaternion> ikRotations = new Dictionary<AvatarIKGoal, Quaternion>();
        [System.NonSerialized] internal readonly Dictionary<AvatarIKGoal, float> ikRotationWeights = new Dictionary<AvatarIKGoal, float>();
        [System.NonSerialized] internal Vector3 lookAtPosition;
        [System.NonSerialized] internal float lookAtWeight;

        public float speed { get { return m_Speed; } set { m_Speed = value; } }

        // CRC-32 of the name, so a name and its hash address the same parameter.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (char ch in name ?? string.Empty)
            {
                crc ^= (byte)ch;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1u) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return unchecked((int)~crc);
        }

        /// <summary>
        /// Unity warns and ignores a parameter the controller lacks; this stores any name or hash
        /// it is given.
        /// </summary>
        public void SetFloat(int id, float value) { parameters[id] = value; }

        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }

        public void SetInteger(int id, int value) { parameters[id] = value; }

        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }

        /// <summary>
        /// Unity clears a trigger once a transition consumes it; nothing does here, so it stays set
        /// until ResetTrigger.
        /// </summary>
        public void SetTrigger(int id) { parameters[id] = true; }

        public void ResetTrigger(int id) { parameters[id] = false; }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            playedState = stateName;
            playedLayer = layer;
            playedNormalizedTime = normalizedTime;
        }

        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { ikPositions[goal] = goalPosition; }

        public void SetIKPositionWeight(AvatarIKGoal goal, float value) { ikPositionWeights[goal] = value; }

        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { ikRotations[goal] = goalRotation; }

        public void SetIKRotationWeight(AvatarIKGoal goal, float value) { ikRotationWeights[goal] = value; }

        public void SetLookAtPosition(Vector3 lookAtPosition) { this.lookAtPosition = lookAtPosition; }

        public void SetLookAtWeight(float weight) { lookAtWeight = weight; }

        // The IK pass follows the frame's updates, as Unity's animation step does.
        private void LateUpdate()
        {
            // Unity calls OnAnimatorIK(int layerIndex) once per layer that has IK Pass on; this
            // sends it every frame instead.
            Engine.SendMessage(gameObject, "OnAnimatorIK");
        }
    }
}
