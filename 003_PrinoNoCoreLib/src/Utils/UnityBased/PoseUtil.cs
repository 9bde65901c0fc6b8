using UnityEngine;

namespace PrinoNo.CoreLib.Utils.UnityBased
{
    public static class PoseUtil
    {
        public static Pose GetPose(this Transform transform)
        {
            return new Pose(transform.position, transform.rotation);
        }

        public static void SetPose(this Transform transform, Pose pose)
        {
            transform.SetPositionAndRotation(pose.position, pose.rotation);
        }

        public static void SetLocalPose(this Transform transform, Pose pose)
        {
            transform.localPosition = pose.position;
            transform.localRotation = pose.rotation;
        }

        /// <summary>
        /// The offset is added in world space after the position is copied.
        /// </summary>
        public static void CopyPose(this Transform target, Transform source, bool onlyPosition = false, Vector3 offset = default)
        {
            target.position = source.position + offset;

            if (!onlyPosition)
                target.rotation = source.rotation;
        }

        /// <summary>
        /// Turns the target to look along the direction, whose vertical part is scaled by
        /// multiplierY (0 keeps the target upright); a zero direction leaves it as it is.
        /// </summary>
        public static void SetDirection(Transform target, Vector3 direction, bool reverse, float multiplierY)
        {
            direction.y *= multiplierY;

            if (reverse)
                direction = -direction;

            if (direction.sqrMagnitude > 0f)
                target.rotation = Quaternion.LookRotation(direction);
        }
    }
}
