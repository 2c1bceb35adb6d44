/*
 * Each frame, blends a rotation constraint toward weight 1 while looking is enabled and 0
 * otherwise, and while enabled pitches the gun aim effector toward AimPos. SetEnable stores AimPos
 * only when looking switches on.
 */
using UnityEngine;
using UnityEngine.Animations.Rigging;

namespace Undying
{
    public class GunAimLookController : MonoBehaviour
    {
        [SerializeField] private float lerpSpeed = 2f;
        [SerializeField] private float height = 1.2f;
        [SerializeField] private MultiRotationConstraint multiRotationConstraint;
        [SerializeField] private Transform gunAimTargetEffector;

        public bool LookEnable { get; set; }
        public Vector3 AimPos { get; set; }

        private void Update()
        {
            bool lookExecute = this.LookEnable;
            int weight = lookExecute ? 1 : 0;
            if (this.multiRotationConstraint != null)
            {
                this.multiRotationConstraint.weight = Mathf.Lerp(this.multiRotationConstraint.weight, weight, Time.deltaTime * lerpSpeed);
            }
            if (lookExecute && gunAimTargetEffector != null)
            {
                Vector3 aimPos = AimPos;
                var distance = Vector3.Distance(new Vector3(aimPos.x, 0, aimPos.z), new Vector3(transform.position.x, 0, transform.position.z));
                // Horizontal distance, floored at 1 so the angle stays moderate for aim points
                // close to the body.
                distance = distance <= 1 ? 1 : distance;
                // Pitch in degrees; e.g. height 1.2, target level with this object, 2 units away:
                // atan(1.2 / 2) ≈ 31°.
                var angle = Mathf.Atan((height - (aimPos.y - transform.position.y)) / distance) * Mathf.Rad2Deg;
                gunAimTargetEffector.localEulerAngles = new Vector3(angle, 0, 0);
            }
        }

        public void SetEnable(bool enable, Vector3 pos)
        {
            // Calls that don't change the state are ignored, so a new pos is not taken while
            // looking stays on.
            if(LookEnable != enable)
            {
                Debug.Log($"GunAimLookController.SetEnable, enable: {enable}");
                LookEnable = enable;
                if(enable)  AimPos = pos;
            }
        }
    }
}
