/*
 * Wraps a Unity Vector3 for JSON storage under keys x, y and z, with implicit conversion both
 * ways. ToJsonObject writes all three components and FromJsonObject replaces all three, so a value
 * round-trips, and absent keys are read back as 0.
 */
using UnityEngine;
using System;

namespace PelviVio
{
    /// <summary>
    /// Json to unity Vector3 helpers.
    /// </summary>
    [Serializable]
    public class JsonVector3 : PelviVio.IJsonSerializable
    {
        [SerializeField]
        private Vector3 m_Value;

        public JsonVector3()
        {
            m_Value = new Vector3();
        }

        /// <summary>
        /// Unity's two-argument Vector3 constructor sets z to 0, so (1, 2) becomes (1, 2, 0).
        /// </summary>
        public JsonVector3(float x, float y)
        {
            m_Value = new Vector3(x, y);
        }

        public JsonVector3(float x, float y, float z)
        {
            m_Value = new Vector3(x, y, z);
        }

        public static implicit operator Vector3(JsonVector3 vector3)
        {
            return vector3.m_Value;
        }

        public static implicit operator JsonVector3(Vector3 vector3)
        {
            return new JsonVector3() { m_Value = vector3 };
        }

        #region IJsonSerializable

        public void FromJsonObject(JsonObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            // Every component is replaced, so keys missing from obj reset the stored value instead
            // of keeping it.
            m_Value.x = obj.Get("x", 0.0f);
            m_Value.y = obj.Get("y", 0.0f);
            m_Value.z = obj.Get("z", 0.0f);

        }

        public JsonObject ToJsonObject()
        {

            return new JsonObject()
            {
                {"x", m_Value.x},
                {"y", m_Value.y},
                {"z", m_Value.z},
            };
        }

        #endregion
    }
}
