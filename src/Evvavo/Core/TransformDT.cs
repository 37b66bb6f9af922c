/*
 * Holds a transform's position, rotation and scale as plain float fields that can be stored and
 * compared apart from the scene, and moves them between Unity's Transform and this form.
 * TransformEx captures either world position and rotation or local ones, always with the local
 * scale. ToTransformUnity puts back a world capture and ApplyLocal a local one, so each capture
 * must go back through its matching method. Vector3DT and QuaternionDT convert implicitly to
 * Unity's types, which is how the setters and the equality checks use them.
 */
using UnityEngine;

namespace Evvavo.Models.Data
{
    /// <summary>A transform's position, rotation and scale as data.</summary>
    public class TransformDT
    {
        public Vector3DT PositionDT = new Vector3DT();
        /// <summary>
        /// The defaults are the identity rotation (w = 1) and unit scale, so a fresh state leaves
        /// an object unrotated and at its normal size.
        /// </summary>
        public QuaternionDT RotationDT = new QuaternionDT { w = 1 };
        public Vector3DT ScaleDT = new Vector3DT { x = 1, y = 1, z = 1 };

        /// <summary>Puts a world position and rotation (from ToTransformDT) on the transform.</summary>
        public void ToTransformUnity(Transform transform)
        {
            // Scale has no world setter, so the captured local scale is set as the local scale
            // even in this world-space path.
            transform.SetPositionAndRotation(PositionDT, RotationDT);
            transform.localScale = ScaleDT;
        }

        /// <summary>Puts a local state (from ToLocalTransformDT) on the transform.</summary>
        public void ApplyLocal(Transform transform)
        {
            transform.localPosition = PositionDT;
            transform.localRotation = RotationDT;
            transform.localScale = ScaleDT;
        }

        /// <summary>
        /// Two nulls are equal through ReferenceEquals and one null makes them unequal. Otherwise
        /// the three parts are compared through their Equals overrides, which use Unity's
        /// approximate vector and quaternion equality.
        /// </summary>
        public static bool operator ==(TransformDT a, TransformDT b)
            => ReferenceEquals(a, b) || !(a is null) && !(b is null) && a.PositionDT.Equals(b.PositionDT)
                && a.RotationDT.Equals(b.RotationDT) && a.ScaleDT.Equals(b.ScaleDT);

        public static bool operator !=(TransformDT a, TransformDT b) => !(a == b);
    }

    public class Vector3DT
    {
        /// <summary>What a zero scale component becomes, so that the object keeps an inverse.</summary>
        private const float MinScale = 0.0001f;
        public float x, y, z;

        /// <summary>
        /// Each component that is exactly zero is replaced by MinScale and the rest are left alone.
        /// For example, (0, 2, -0) becomes (0.0001, 2, 0.0001), since -0 equals 0.
        /// </summary>
        public void SetZeroScaleValues()
        {
            if (x == 0f)
            {
                x = MinScale;
            }
            if (y == 0f)
            {
                y = MinScale;
            }
            if (z == 0f)
            {
                z = MinScale;
            }
        }

        public override bool Equals(object obj) => obj is Vector3DT v && (Vector3)this == (Vector3)v;
        public override int GetHashCode() => ((Vector3)this).GetHashCode();
        public static implicit operator Vector3(Vector3DT v) => new Vector3(v.x, v.y, v.z);
        public static explicit operator Vector3DT(Vector3 v) => new Vector3DT { x = v.x, y = v.y, z = v.z };
    }

    public class QuaternionDT
    {
        public float x, y, z, w;

        public override bool Equals(object obj) => obj is QuaternionDT q && (Quaternion)this == (Quaternion)q;
        public override int GetHashCode() => ((Quaternion)this).GetHashCode();
        public static implicit operator Quaternion(QuaternionDT q) => new Quaternion(q.x, q.y, q.z, q.w);
        public static explicit operator QuaternionDT(Quaternion q) => new QuaternionDT { x = q.x, y = q.y, z = q.z, w = q.w };
    }

    public static class TransformEx
    {
        public static TransformDT ToTransformDT(this Transform t)
            => new TransformDT { PositionDT = (Vector3DT)t.position, RotationDT = (QuaternionDT)t.rotation, ScaleDT = (Vector3DT)t.localScale };

        public static TransformDT ToLocalTransformDT(this Transform t)
            => new TransformDT { PositionDT = (Vector3DT)t.localPosition, RotationDT = (QuaternionDT)t.localRotation, ScaleDT = (Vector3DT)t.localScale };
    }
}
