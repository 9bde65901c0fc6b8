// Stand-in for Unity's NavMeshAgent: there is no navigation mesh, so an enabled agent on an active
// object moves its transform in a straight line toward its destination at its speed each frame
// (turning to face the way it goes) and stops there. Disabling the agent drops its path.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        [SerializeField] private float m_Speed = 3.5f;
        [SerializeField] private float m_Acceleration = 8f;
        [SerializeField] private float m_StoppingDistance;
        [SerializeField] private float m_Radius = 0.5f;
        [SerializeField] private float m_Height = 2f;
        private Vector3? _destination;
        private bool _moving;
        private bool _hooked;

        public float speed { get => m_Speed; set => m_Speed = value; }
        public float acceleration { get => m_Acceleration; set => m_Acceleration = value; }
        public float radius { get => m_Radius; set => m_Radius = value; }
        public float height { get => m_Height; set => m_Height = value; }
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        public bool isStopped { get; set; }
        public Vector3 velocity { get; private set; }

        public Vector3 nextPosition
        {
            get => transform.position;
            set => transform.position = value;
        }

        /// <summary>The last destination set; the agent's position when none was set.</summary>
        public Vector3 destination
        {
            get => _destination ?? transform.position;
            set => SetDestination(value);
        }

        /// <summary>False, with nothing set, unless the agent is enabled on an active object.</summary>
        public bool SetDestination(Vector3 target)
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh.");
                return false;
            }
            _destination = target;
            _moving = true;
            if (!_hooked)
            {
                _hooked = true;
                FrameHooks.Add(() => _hooked = Step());
            }
            return true;
        }

        public void ResetPath()
        {
            _moving = false;
            velocity = Vector3.zero;
        }

        /// <summary>One frame of straight-line motion; false once the path is over.</summary>
        private bool Step()
        {
            if (!_moving || this == null) return false;
            if (!enabled)
            {
                ResetPath();
                return false;
            }
            if (!gameObject.activeInHierarchy || isStopped || !updatePosition)
            {
                velocity = Vector3.zero;
                return true;
            }
            var position = transform.position;
            var target = _destination.Value;
            var next = Vector3.MoveTowards(position, target, m_Speed * Time.deltaTime);
            velocity = Time.deltaTime > 0f ? (next - position) / Time.deltaTime : Vector3.zero;
            transform.position = next;
            var flat = new Vector3(next.x - position.x, 0f, next.z - position.z);
            if (updateRotation && flat.sqrMagnitude > 1e-8f) transform.rotation = Quaternion.LookRotation(flat);
            if (Vector3.Distance(next, target) <= Mathf.Max(m_StoppingDistance, 1e-4f))
            {
                ResetPath();
                return false;
            }
            return true;
        }
    }
}
