// The start: builds one character as a scene would, then plays the engine's part through the
// stand-in, turning every job on at the point given as `x y z` and then off again.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.Animations.Rigging;
using Undying;

// Exactly three arguments are parsed with the invariant culture, so a decimal point works in any
// locale, and a malformed number throws FormatException. Any other count falls back to (1, 0, 3).
var p = args.Length == 3 ? Array.ConvertAll(args, a => float.Parse(a, CultureInfo.InvariantCulture)) : new[] { 1f, 0f, 3f };
var point = new Vector3(p[0], p[1], p[2]);
var character = new GameObject();
// Every component goes on the one character, because Engine.Frame and Engine.DrawGizmos reach only
// the components of the objects passed to them.
T Add<T>() where T : Component, new() => character.AddComponent<T>();
Transform At(float x, float y, float z)
{
    var transform = new GameObject().transform;
    transform.position = new Vector3(x, y, z);
    return transform;
}

MultiAimConstraint aimX = Add<MultiAimConstraint>(), aimZ = Add<MultiAimConstraint>();
MultiRotationConstraint lookRotation = Add<MultiRotationConstraint>(), spineRotation = Add<MultiRotationConstraint>(),
    gunRotation = Add<MultiRotationConstraint>(), handRotation = Add<MultiRotationConstraint>();
var slingshotConstraint = Add<MultiPositionConstraint>();
var ik = Add<TwoBoneIKConstraint>();
ik.data.targetPositionWeight = 1;
GameObject aimEffector = At(0, 1.6f, 1).gameObject, lookTarget = At(point.x, point.y, point.z).gameObject;
Transform gunEffector = At(0.2f, 1.4f, 0.3f), handTarget = At(-0.2f, 1.2f, 0.3f);

// Fill writes private fields by name through reflection, as a scene load would. A misspelt name
// gives a null FieldInfo and the call throws.
var look = Engine.Fill(Add<LookController>(), ("aimX", aimX), ("aimZ", aimZ), ("multiRotationConstraint", lookRotation), ("aimEffector", aimEffector));
var slingshot = Engine.Fill(Add<SlingshotLineController>(), ("multiPositionConstraint", slingshotConstraint));
var spine = Engine.Fill(Add<TempSpineRotateController>(), ("constraint", spineRotation));
var gun = Engine.Fill(Add<GunAimLookController>(), ("multiRotationConstraint", gunRotation), ("gunAimTargetEffector", gunEffector));
var hands = Engine.Fill(Add<HoldHandsController>(), ("ik", ik), ("handRotationConstraint", handRotation), ("target", handTarget),
    ("drawGizmos", true), ("upperArm", At(-0.2f, 1.4f, 0)), ("idleAnchor", At(-0.3f, 1, 0.1f)),
    ("otherHandAimAnchor", At(0.1f, 1.3f, 0.5f)), ("handModelAnchor", At(0.2f, 1.3f, 0.4f)));

// Turns every controller on or off, runs 60 frames of 1/60 s (one simulated second), then prints
// the weights and positions the controllers reached.
void Phase(bool on)
{
    look.LookEnable = on;
    look.AimTarget = lookTarget;
    slingshot.Pulling = on;
    spine.ConstraintEnable = on;
    gun.SetEnable(on, point);
    hands.HoldHandsActive = on;
    for (int frame = 0; frame < 60; frame++)
    {
        // The hand target is moved toward the point only while on. In the off phase it stays where
        // it ended.
        if (on) hands.SetTargetPosition(point, 1 / 60f);
        Engine.Frame(1 / 60f, character);
    }
    // Gizmos are drawn once after the frames and print only in the on phase, because drawGizmos
    // was filled as true.
    if (on) Engine.DrawGizmos(character);
    // sourceObjects is a struct, so this is a copy taken after the frames, and GetWeight reads
    // that copy.
    var sources = slingshotConstraint.data.sourceObjects;
    Console.WriteLine($"""
        [{(on ? "on" : "off")} at {point}]
        look: aimX {aimX.weight:0.###}, aimZ {aimZ.weight:0.###}, rotation {lookRotation.weight:0.###}, aim effector {aimEffector.transform.position}
        slingshot: source 0 (pulled) {sources.GetWeight(0)}, source 1 (resting) {sources.GetWeight(1)}
        spine: {spineRotation.weight}
        gun: rotation {gunRotation.weight:0.###}, pitch {gunEffector.localEulerAngles.x:0.##}
        hands: ik {ik.weight:0.###}, hand rotation {handRotation.weight:0.###}, AnimProgress {hands.AnimProgress}, target {handTarget.position}
        """);
}

Phase(true);
Phase(false);
