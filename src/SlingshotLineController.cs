/*
 * Moves full weight of a position constraint between its two sources when the pulling flag
 * changes.
 */
using UnityEngine;
using UnityEngine.Animations.Rigging;

public class SlingshotLineController : MonoBehaviour
{
    private bool _pulling = false;
    [SerializeField] private MultiPositionConstraint multiPositionConstraint;
    public bool Pulling
    {
        get { return _pulling; }
        set {
            if (_pulling != value)
            {
                _pulling = value;
                // The modified source array is assigned back through the ref to the constraint's
                // data so the new weights take effect.
                ref var mpcData = ref this.multiPositionConstraint.data;
                var source = mpcData.sourceObjects;
                source.SetWeight(0, _pulling ? 1 : 0);
                source.SetWeight(1, _pulling ? 0 : 1);
                mpcData.sourceObjects = source;
            }
        }
    }
    void Start()
    {
        this._pulling = false;
    }
}
