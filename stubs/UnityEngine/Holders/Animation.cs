// Stand-in for Unity's Animator, RuntimeAnimatorController and HumanBodyBones: the animator keeps
// its parameters by hash id (nothing is animated); GetBoneTransform finds the child transform
// named like the bone (e.g. "RightHand", also with a rig prefix such as "mixamorig:RightHand").
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum HumanBodyBones
    {
        Hips = 0,
        LeftUpperLeg = 1,
        RightUpperLeg = 2,
        LeftLowerLeg = 3,
        RightLowerLeg = 4,
        LeftFoot = 5,
        RightFoot = 6,
        Spine = 7,
        Chest = 8,
        Neck = 9,
        Head = 10,
        LeftShoulder = 11,
        RightShoulder = 12,
        LeftUpperArm = 13,
        RightUpperArm = 14,
        LeftLowerArm = 15,
        RightLowerArm = 16,
        LeftHand = 17,
        RightHand = 18,
        LeftToes = 19,
        RightToes = 20,
        LeftEye = 21,
        RightEye = 22,
        Jaw = 23,
        LeftThumbProximal = 24,
        LeftThumbIntermediate = 25,
        LeftThumbDistal = 26,
        LeftIndexProximal = 27,
        LeftIndexIntermediate = 28,
        LeftIndexDistal = 29,
        LeftMiddleProximal = 30,
        LeftMiddleIntermediate = 31,
        LeftMiddleDistal = 32,
        LeftRingProximal = 33,
        LeftRingIntermediate = 34,
        LeftRingDistal = 35,
        LeftLittleProximal = 36,
        LeftLittleIntermediate = 37,
        LeftLittleDistal = 38,
        RightThumbProximal = 39,
        RightThumbIntermediate = 40,
        RightThumbDistal = 41,
        RightIndexProximal = 42,
        RightIndexIntermediate = 43,
        RightIndexDistal = 44,
        RightMiddleProximal = 45,
        RightMiddleIntermediate = 46,
        RightMiddleDistal = 47,
        RightRingProximal = 48,
        RightRingIntermediate = 49,
        RightRingDistal = 50,
        RightLittleProximal = 51,
        RightLittleIntermediate = 52,
        RightLittleDistal = 53,
        UpperChest = 54,
        LastBone = 55,
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public class Animator : Behaviour
    {
        [SerializeField] private RuntimeAnimatorController m_Controller;
        [SerializeField] private bool m_ApplyRootMotion;
        private readonly Dictionary<int, object> _parameters = new Dictionary<int, object>();

        /// <summary>A new controller starts with no parameter values set, as after Unity's rebind.</summary>
        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => m_Controller;
            set
            {
                if (ReferenceEquals(m_Controller, value)) return;
                m_Controller = value;
                _parameters.Clear();
            }
        }

        public bool applyRootMotion
        {
            get => m_ApplyRootMotion;
            set => m_ApplyRootMotion = value;
        }

        public float speed { get; set; } = 1f;

        /// <summary>CRC-32 of the UTF-8 name, so the same name always gives the same id.</summary>
        public static int StringToHash(string name)
        {
            var bytes = Encoding.UTF8.GetBytes(name ?? string.Empty);
            return (int)Crc32.Compute(bytes, 0, bytes.Length);
        }

        private T Get<T>(int id) => _parameters.TryGetValue(id, out var v) && v is T t ? t : default;

        public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);
        /// <summary>
        /// Any id is stored, whether or not the controller defines it; Unity warns about a
        /// parameter that the controller lacks and leaves it unset, so a later get returns the
        /// default.
        /// </summary>
        public void SetInteger(int id, int value) => _parameters[id] = value;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => Get<int>(id);

        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
        public void SetFloat(int id, float value) => _parameters[id] = value;
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => Get<float>(id);

        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => _parameters[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => Get<bool>(id);

        public Transform GetBoneTransform(HumanBodyBones humanBoneId)
        {
            if (humanBoneId < 0 || humanBoneId >= HumanBodyBones.LastBone) throw new IndexOutOfRangeException("humanBoneId");
            // Bones are matched by transform name here; Unity reads them from the humanoid
            // Avatar's bone mapping and gives null when the animator has no such Avatar.
            var bone = humanBoneId.ToString();
            return gameObject.GetComponentsInChildren<Transform>(true).FirstOrDefault(t =>
                string.Equals(t.name, bone, StringComparison.OrdinalIgnoreCase) ||
                t.name.EndsWith(":" + bone, StringComparison.OrdinalIgnoreCase));
        }
    }
}
