// Stand-in for Unity's Animation Rigging package: only the members that the scripts, the start and
// the tests call. A constraint here holds its weights; no pose is solved.
using System.Runtime.CompilerServices;

namespace UnityEngine.Animations.Rigging
{
    public class RigConstraint : MonoBehaviour
    {
        public float weight { get; set; }
    }

    public class MultiAimConstraint : RigConstraint { }

    public class MultiRotationConstraint : RigConstraint { }

    public class MultiPositionConstraint : RigConstraint
    {
        MultiPositionConstraintData _data;
        public ref MultiPositionConstraintData data => ref _data;
    }

    public struct MultiPositionConstraintData
    {
        public WeightedTransformArray sourceObjects { get; set; }
    }

    // A value type: a copy changes apart from the original.
    public struct WeightedTransformArray
    {
        [InlineArray(8)]
        struct Weights { float weight; }

        Weights weights;
        public float GetWeight(int index) => weights[index];
        public void SetWeight(int index, float weight) => weights[index] = weight;
    }

    public class TwoBoneIKConstraint : RigConstraint
    {
        TwoBoneIKConstraintData _data;
        public ref TwoBoneIKConstraintData data => ref _data;
    }

    public struct TwoBoneIKConstraintData
    {
        public float targetPositionWeight { get; set; }
    }
}
