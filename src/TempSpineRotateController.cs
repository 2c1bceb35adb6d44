/*
 * Turns a rotation constraint fully on or off through a write-only flag, without blending.
 */
using UnityEngine;
using UnityEngine.Animations.Rigging;

public class TempSpineRotateController : MonoBehaviour
{
    [SerializeField] private MultiRotationConstraint constraint;
    public bool ConstraintEnable { set {
            constraint.weight = value?1f:0f;
        } }
}
