/*
 * Each controller is driven here the way the engine would drive it. Its components go on one
 * shared character, Engine.Fill sets their private fields by name, and Frame steps 0.1 s through
 * every enabled Update. xUnit makes a new class instance for each test, so the fields, the
 * character and the console writer are fresh every time. The constructor redirects Console output
 * so that Debug.Log and gizmo lines can be compared as text. The expected numbers are traced from
 * the controllers' easing, clamping and snapping.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Animations.Rigging;
using Undying;
using Xunit;

// The scripts share the engine's static Time.deltaTime and the console.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ControllerTests
{
    readonly GameObject character = new GameObject();
    readonly StringWriter console = new StringWriter();

    /// <summary>
    /// Console output goes to this test's own writer, so console.ToString() holds only what this
    /// test printed.
    /// </summary>
    public ControllerTests() => Console.SetOut(console);

    static Transform At(float x, float y, float z)
    {
        var transform = new GameObject().transform;
        transform.position = new Vector3(x, y, z);
        return transform;
    }

    /// <summary>
    /// A position passes within 1e-4 of the expected one; on failure the message shows the actual
    /// value.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 1e-4f, $"{actual}");

    T Add<T>() where T : Component, new() => character.AddComponent<T>();

    void Frame() => Engine.Frame(0.1f, character);

    [Fact]
    public void LookEasesTheWeightsUpAndPutsTheEffectorOnTheTargetMirroredToTheFront()
    {
        character.transform.position = new Vector3(5, 0, 5);
        var (aimX, aimZ, rotation) = (Add<MultiAimConstraint>(), Add<MultiAimConstraint>(), Add<MultiRotationConstraint>());
        GameObject effector = new GameObject(), target = At(6, 1, 8).gameObject;
        var look = Engine.Fill(Add<LookController>(), ("aimX", aimX), ("aimZ", aimZ), ("multiRotationConstraint", rotation), ("aimEffector", effector));
        look.LookEnable = true;
        look.AimTarget = target;
        Frame();
        // One 0.1 s frame eases each weight from 0 to 0.2.
        Assert.All(new RigConstraint[] { aimX, aimZ, rotation }, c => Assert.Equal(0.2f, c.weight, 5));
        Near(new Vector3(6, 1, 8), effector.transform.position);
        // The character is at z = 5. A target in front at z = 8 put the effector on it, while this
        // one behind at z = 3 is mirrored to z = 7.
        target.transform.position = new Vector3(6, 1, 3);
        Frame();
        Near(new Vector3(6, 1, 7), effector.transform.position);

        look.AimTarget = null;
        Frame();
        look.AimTarget = target;
        look.LookEnable = false;
        Frame();
        // Trace: 0.2, then 0.36 in the second frame, 0.288 in the frame with no target and 0.2304
        // with look off. Each step moves a fifth of the way toward 1 or 0.
        Assert.All(new RigConstraint[] { aimX, aimZ, rotation }, c => Assert.Equal(0.2304f, c.weight, 5));
        Near(new Vector3(6, 1, 7), effector.transform.position);
    }

    [Fact]
    public void PullingWeightsThePulledOrTheRestingPoseAndTheSameValueAgainChangesNothing()
    {
        var constraint = Add<MultiPositionConstraint>();
        var slingshot = Engine.Fill(Add<SlingshotLineController>(), ("multiPositionConstraint", constraint));
        (float, float) Sources() => (constraint.data.sourceObjects.GetWeight(0), constraint.data.sourceObjects.GetWeight(1));
        slingshot.Pulling = true;
        Assert.Equal((1f, 0f), Sources());
        slingshot.Pulling = false;
        Assert.Equal((0f, 1f), Sources());
        // data is a ref property, so this clears the weights inside the constraint. Setting
        // Pulling to its current false value then writes nothing and leaves both at 0.
        constraint.data = default;
        slingshot.Pulling = false;
        Assert.Equal((0f, 0f), Sources());
    }

    [Fact]
    public void SpineConstraintEnableSetsTheWeightAtOnce()
    {
        var constraint = Add<MultiRotationConstraint>();
        var spine = Engine.Fill(Add<TempSpineRotateController>(), ("constraint", constraint));
        spine.ConstraintEnable = true;
        Assert.Equal(1f, constraint.weight);
        spine.ConstraintEnable = false;
        Assert.Equal(0f, constraint.weight);
    }

    [Fact]
    public void GunAimEasesTheWeightAndPitchesTheEffectorTowardThePoint()
    {
        character.transform.position = new Vector3(3, 1, 0);
        var (rotation, effector) = (Add<MultiRotationConstraint>(), At(0, 0, 0));
        var gun = Engine.Fill(Add<GunAimLookController>(), ("multiRotationConstraint", rotation), ("gunAimTargetEffector", effector));
        gun.SetEnable(true, new Vector3(3, 1, 2));
        Frame();
        Assert.Equal("GunAimLookController.SetEnable, enable: True" + Environment.NewLine, console.ToString());
        // 30.964 is atan(0.6) in degrees for a point 2 ahead of the character. The weight eases
        // from 0 to 0.2, then, once off, a fifth of the way back to 0.16.
        Assert.Equal((0.2f, 30.964f), (rotation.weight, MathF.Round(effector.localEulerAngles.x, 3)));
        gun.SetEnable(false, new Vector3(3, 1, 2));
        Frame();
        Assert.Equal((0.16f, 30.964f), (rotation.weight, MathF.Round(effector.localEulerAngles.x, 3)));
    }

    [Fact]
    public void GunAimWithNoRotationConstraintCountsADistanceUnderOneAsOneAndKeepsTheFirstPoint()
    {
        var effector = At(0, 0, 0);
        // No rotation constraint: the frame must still pitch the effector.
        var gun = Engine.Fill(Add<GunAimLookController>(), ("gunAimTargetEffector", effector));
        gun.SetEnable(true, new Vector3(0.5f, 0, 0));
        gun.SetEnable(true, new Vector3(0, 0, 2));
        Frame();
        // 50.194 is atan(1.2) in degrees, twice the tangent of the distance-2 case above. This
        // fits the first point, 0.5 away and counted as 1, being used instead of the second point
        // 2 away.
        Assert.Equal(50.194f, effector.localEulerAngles.x, 3);
    }

    readonly TwoBoneIKConstraint ik = new GameObject().AddComponent<TwoBoneIKConstraint>();
    readonly MultiRotationConstraint handRotation = new GameObject().AddComponent<MultiRotationConstraint>();
    readonly Transform target = At(0, 1.5f, 0), idle = At(3, 0, 0);

    HoldHandsController Hands() => Engine.Fill(Add<HoldHandsController>(),
        ("ik", ik), ("handRotationConstraint", handRotation), ("target", target), ("idleAnchor", idle),
        ("upperArm", At(0, 1.5f, 0)), ("otherHandAimAnchor", At(1, 0, 0)), ("handModelAnchor", At(2, 0, 0)));

    [Fact]
    public void HoldHandsEasesTheIKAndHandRotationTogetherAndSnapsToZeroUnderFiveHundredths()
    {
        var hands = Hands();
        ik.data.targetPositionWeight = 0.7f;
        hands.HoldHandsActive = true;
        Frame();
        // AnimProgress reads back the 0.7 written to the IK's target position weight.
        Assert.Equal((0.2f, 0.2f, 0.7f), (ik.weight, handRotation.weight, hands.AnimProgress));
        ik.weight = 0.06f;
        hands.HoldHandsActive = false;
        Frame();
        // Turning off eases ik from 0.06 to 0.048, and the hand rotation, which was 0.2, takes
        // that same 0.048.
        Assert.Equal((0.048f, 0.048f), (ik.weight, handRotation.weight));
        Frame();
        // The next step would give 0.0384, which is under 0.05, so both snap to 0.
        Assert.Equal((0f, 0f), (ik.weight, handRotation.weight));
    }

    [Fact]
    public void HandTargetMovesPartWayToThePointAndTheGettersGiveTheAnchors()
    {
        var hands = Hands();
        // A 0.05 s step moves the target halfway from z = 0 toward 0.8. The 0.1 s calls in the
        // next test arrive fully.
        hands.SetTargetPosition(new Vector3(0, 1.5f, 0.8f), 0.05f);
        Near(new Vector3(0, 1.5f, 0.4f), target.position);
        Assert.Equal((new Vector3(1, 0, 0), new Vector3(2, 0, 0), idle), (hands.GetOtherHandTargetPosition(), hands.GetHandModelPosition(), hands.IdleAnchor));
    }

    [Fact]
    public void HandTargetIsPulledInToMaxDistancePushedOutOfTheProtectCircleAndStillWhileDisabled()
    {
        var hands = Hands();
        hands.SetTargetPosition(new Vector3(0, 1.5f, 3), 0.1f);
        // The point 3 from the upper arm at (0, 1.5, 0) is pulled back to 1 from it.
        Near(new Vector3(0, 1.5f, 1), target.position);
        hands.SetTargetPosition(new Vector3(0.1f, 1, 0), 0.1f);
        // This point is 0.1 off the upper arm's vertical in x and z and is pushed out to 0.3. The
        // next point, (0, 1, 0), lies on that vertical and stays where it is.
        Near(new Vector3(0.3f, 1, 0), target.position);
        hands.SetTargetPosition(new Vector3(0, 1, 0), 0.1f);
        Near(new Vector3(0, 1, 0), target.position);
        // Engine does not make this call, so only the controller's own enabled check can keep the
        // target still.
        hands.enabled = false;
        hands.SetTargetPosition(new Vector3(0, 1.5f, 3), 0.1f);
        Near(new Vector3(0, 1, 0), target.position);
    }

    [Fact]
    public void HandGizmosShowTheRawAndAdjustedPointsOnlyWhenDrawGizmosIsOn()
    {
        var hands = Hands();
        hands.SetTargetPosition(new Vector3(0, 1.5f, 3), 0.1f);
        Engine.DrawGizmos(character);
        // With drawGizmos unset, nothing is printed.
        Assert.Equal("", console.ToString());
        // Fill also works on a live component. With drawGizmos on, the next pass draws a yellow
        // sphere at the raw point and a black one at the pulled-in point.
        Engine.Fill(hands, ("drawGizmos", true));
        Engine.DrawGizmos(character);
        string Sphere(Color color, Vector3 center) => $"Gizmos.DrawSphere color {color} center {center} radius 0.05{Environment.NewLine}";
        Assert.Equal(Sphere(Color.yellow, new Vector3(0, 1.5f, 3)) + Sphere(Color.black, new Vector3(0, 1.5f, 1)), console.ToString());
    }
}
