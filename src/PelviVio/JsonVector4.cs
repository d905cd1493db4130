/*
 * Wraps a Unity Vector4 for JSON storage under keys x, y, z and w, and converts implicitly to and
 * from Vector4. The shorter constructors leave the trailing components at 0, and FromJsonObject
 * replaces all four, using 0 for any absent key.
 */
using UnityEngine;
using System;

namespace PelviVio
{
    /// <summary>
    /// Json to unity Vector4 helpers.
    /// </summary>
    [Serializable]
    public class JsonVector4 : IJsonSerializable
    {
        [SerializeField]
        private Vector4 m_Value;
        public JsonVector4()
        {
            m_Value = new Vector4();
        }

        public JsonVector4(float x, float y)
        {
            // Unity sets z and w to 0 here, so (1, 2) becomes (1, 2, 0, 0).
            m_Value = new Vector4(x, y);
        }

        public JsonVector4(float x, float y, float z)
        {
            // Only w is left at 0, so (1, 2, 3) becomes (1, 2, 3, 0).
            m_Value = new Vector4(x, y, z);
        }

        public JsonVector4(float x, float y, float z, float w)
        {
            m_Value = new Vector4(x, y, z, w);
        }
        public static implicit operator Vector4(JsonVector4 vector4)
        {
            return vector4.m_Value;
        }

        public static implicit operator JsonVector4(Vector4 vector4)
        {
            return new JsonVector4() { m_Value = vector4 };
        }

        #region IJsonSerializable

        public void FromJsonObject(JsonObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            m_Value.x = obj.Get("x", 0.0f);
            m_Value.y = obj.Get("y", 0.0f);
            m_Value.z = obj.Get("z", 0.0f);
            m_Value.w = obj.Get("w", 0.0f);

        }

        public JsonObject ToJsonObject()
        {

            // All four keys are always written, zero components included, so FromJsonObject reads
            // back the exact value.
            return new JsonObject()
            {
                {"x", m_Value.x},
                {"y", m_Value.y},
                {"z", m_Value.z},
                {"w", m_Value.w},
            };
        }

        #endregion
    }
}
