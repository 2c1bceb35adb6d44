/*
 * Each frame, blends the aim and rotation rig constraints toward weight 1 while looking is enabled
 * and a target is set, and toward 0 otherwise, then places the aim effector at the target.
 */
using UnityEngine;
using UnityEngine.Animations.Rigging;

public class LookController : MonoBehaviour
{
    [SerializeField] private float lerpSpeed = 2f;
    [SerializeField] private MultiAimConstraint aimX;
    [SerializeField] private MultiAimConstraint aimZ;
    [SerializeField] private MultiRotationConstraint multiRotationConstraint;
    [SerializeField] private GameObject aimEffector;

    public bool LookEnable { get; set; }
    public GameObject AimTarget { get; set; }

    private void Update()
    {
        bool lookExecute = this.LookEnable && AimTarget != null;
        int weight = lookExecute ? 1 : 0;
        // The blend reads only aimX's current weight, so aimZ and the rotation constraint follow
        // aimX in step.
        float value = Mathf.Lerp(this.aimX.weight, weight, Time.deltaTime * lerpSpeed);
        this.aimX.weight = value;
        if (this.aimZ != null)
        {
            this.aimZ.weight = value;
        }
        if (this.multiRotationConstraint != null)
        {
            this.multiRotationConstraint.weight = value;
        }
        if (lookExecute && aimEffector != null)
        {
            Vector3 localTargetPosition = transform.InverseTransformPoint(AimTarget.transform.position);
            // A target behind this object (negative local z) is mirrored to the front, e.g. local
            // (1, 0, -3) becomes (1, 0, 3).
            if (localTargetPosition.z < 0f) localTargetPosition.z = -localTargetPosition.z;
            aimEffector.transform.position = transform.TransformPoint(localTargetPosition);
        }
    }

    public GameObject FindLookTarget()
    {
        return null;
    }
}
