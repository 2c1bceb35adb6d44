/*
 * Blends a two-bone IK arm and an optional hand rotation constraint toward weight 1 while
 * HoldHandsActive and toward 0 otherwise. SetTargetPosition takes a wanted hand position, limits
 * it to maxDistance from the upper arm, pushes it out of a horizontal circle around the body, and
 * eases the IK target there. Getters expose anchor positions for the other hand and the hand
 * model.
 */
using UnityEngine;
using UnityEngine.Animations.Rigging;

namespace Undying
{
    /**
     * 双手持枪的手
     */
    public class HoldHandsController : MonoBehaviour
    {
        [SerializeField] private TwoBoneIKConstraint ik;
        [SerializeField] private Transform otherHandAimAnchor;
        [SerializeField] private Transform handModelAnchor;
        [SerializeField] private float lerpSpeed = 2f;
        [SerializeField] private Transform target;
        [SerializeField] private bool drawGizmos;
        [SerializeField] private MultiRotationConstraint handRotationConstraint;
        [SerializeField] private Transform idleAnchor;
        [SerializeField] private Transform upperArm;

        [SerializeField] private float positionLerpSpeed = 10f;

        [SerializeField] private float protectCircleRadius = 0.3f;

        [SerializeField] private float maxDistance = 1f;

        public bool HoldHandsActive { get; set; }

        public float AnimProgress { get { return ik.data.targetPositionWeight;} }

        /// <summary>
        /// Last requested position and its reach-clamped version, kept for drawing gizmos.
        /// </summary>
        private Vector3 _rawPosition;

        private Vector3 _adjustPosition;

        public float targetPosDistanceWithUpperArm;

        public Transform IdleAnchor { get { return idleAnchor; } }

        private void Update()
        {
            int weight = this.HoldHandsActive ? 1 : 0;
            // Once fading out gets close to zero, the weight is set exactly to 0, since the Lerp
            // step alone would only keep approaching it.
            if (!HoldHandsActive && ik.weight < 0.05)
            {
                SetIKValue(0);
                return;
            }
            SetIKValue(Mathf.Lerp(this.ik.weight, weight, Time.deltaTime * lerpSpeed));
        }

        private void OnDrawGizmos()
        {
            if (drawGizmos)
            {
                Gizmos.color = Color.yellow;
                Gizmos.DrawSphere(_rawPosition, 0.05f);

                Gizmos.color = Color.black;
                Gizmos.DrawSphere(_adjustPosition, 0.05f);
            }
        }

        public void SetTargetPosition(Vector3 targetPosition, float deltaTime)
        {
            if (!enabled) return;
            _rawPosition = targetPosition;
            Vector3 upperArmPosition = upperArm.position;
            Vector3 upperArmDis = targetPosition - upperArmPosition;
            float distance = upperArmDis.magnitude;
            targetPosDistanceWithUpperArm = distance;
            if (distance > maxDistance)
            {
                // Beyond maxDistance the point is pulled back along the same direction; e.g. 1.5
                // units away with maxDistance 1 lands 1 unit from the upper arm.
                targetPosition = upperArmPosition + upperArmDis.normalized * maxDistance;
            }
            _adjustPosition = targetPosition;

            Vector2 horizontalTargetPosition = new Vector2(targetPosition.x, targetPosition.z);
            Vector3 bodyPosition = transform.position;
            Vector2 center = new Vector2(bodyPosition.x, bodyPosition.z);
            if (Vector2.Distance(horizontalTargetPosition, center) < protectCircleRadius)
            {
                // Pushes the point radially out to protectCircleRadius on the XZ plane, e.g. 0.1
                // from the body center becomes 0.3; height is kept.
                horizontalTargetPosition = center + (horizontalTargetPosition - center).normalized * protectCircleRadius;
            }
            targetPosition = new Vector3(horizontalTargetPosition.x, targetPosition.y, horizontalTargetPosition.y);

            // Eases the IK target rather than jumping; with deltaTime 0.02 and speed 10 it covers
            // 20% of the remaining gap per call.
            this.target.position = Vector3.Lerp(this.target.position, targetPosition, deltaTime * positionLerpSpeed);
        }

        public Vector3 GetOtherHandTargetPosition()
        {
            return otherHandAimAnchor.position;
        }

        public Vector3 GetHandModelPosition()
        {
            return handModelAnchor.position;
        }

        /// <summary>
        /// Both constraints always share the same weight.
        /// </summary>
        private void SetIKValue(float value)
        {
            this.ik.weight = value;
            if (this.handRotationConstraint != null)
            {
                this.handRotationConstraint.weight = value;
            }
        }
    }
}
