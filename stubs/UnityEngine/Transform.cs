// Stand-in for the engine: the transform hierarchy, local and world space.
using System.Collections;
using System.Collections.Generic;
using Num = System.Numerics;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        Vector3 mLocalPosition;
        Quaternion mLocalRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);
        Transform mParent;
        internal List<Transform> mChildren = new List<Transform>();

        public Vector3 localPosition { get { return mLocalPosition; } set { mLocalPosition = value; } }
        public Quaternion localRotation { get { return mLocalRotation; } set { mLocalRotation = value; } }

        // Keeps the world position and rotation, as the engine does.
        public Transform parent
        {
            get { return mParent; }
            set
            {
                Vector3 lPosition = position;
                Quaternion lRotation = rotation;
                // Only position and rotation are restored after reparenting, and localScale is
                // kept as it was. Unity's parent setter also changes the local scale to keep the
                // world scale, so under a scaled parent the world size here differs.
                SetParent(value);
                position = lPosition;
                rotation = lRotation;
            }
        }

        void SetParent(Transform pParent)
        {
            if (mParent != null) mParent.mChildren.Remove(this);
            mParent = pParent;
            if (pParent != null) pParent.mChildren.Add(this);
        }

        internal void CopyLocal(Transform pSource, Transform pParent)
        {
            SetParent(pParent);
            mLocalPosition = pSource.mLocalPosition;
            mLocalRotation = pSource.mLocalRotation;
            localScale = pSource.localScale;
        }

        public IEnumerator GetEnumerator() { return mChildren.ToArray().GetEnumerator(); }

        public Vector3 position
        {
            get { return mParent == null ? mLocalPosition : mParent.TransformPoint(mLocalPosition); }
            set { mLocalPosition = mParent == null ? value : mParent.worldToLocalMatrix.MultiplyPoint(value); }
        }

        public Quaternion rotation
        {
            get { return mParent == null ? mLocalRotation : mParent.rotation * mLocalRotation; }
            set { mLocalRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return mLocalRotation.eulerAngles; } set { mLocalRotation = Quaternion.Euler(value); } }

        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
        public Vector3 right { get { return rotation * Vector3.right; } }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Num.Matrix4x4 m = Num.Matrix4x4.CreateScale(localScale.N) * Num.Matrix4x4.CreateFromQuaternion(mLocalRotation.N) * Num.Matrix4x4.CreateTranslation(mLocalPosition.N);
                return new Matrix4x4(mParent == null ? m : m * mParent.localToWorldMatrix.m);
            }
        }

        public Matrix4x4 worldToLocalMatrix
        {
            get
            {
                Num.Matrix4x4 lInverse;
                Num.Matrix4x4.Invert(localToWorldMatrix.m, out lInverse);
                return new Matrix4x4(lInverse);
            }
        }

        public Vector3 TransformPoint(Vector3 pPosition) { return localToWorldMatrix.MultiplyPoint(pPosition); }
        public Vector3 TransformDirection(Vector3 pDirection) { return rotation * pDirection; }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        // The old forms: the angle is in radians; the axis is in world space, or local for RotateAroundLocal.
        public void RotateAround(Vector3 axis, float angle) { rotation = Quaternion.AngleAxis(angle * Mathf.Rad2Deg, axis) * rotation; }
        public void RotateAroundLocal(Vector3 axis, float angle) { mLocalRotation = mLocalRotation * Quaternion.AngleAxis(angle * Mathf.Rad2Deg, axis); }
    }
}
