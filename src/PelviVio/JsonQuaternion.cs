/*
 * Wraps a Unity Quaternion so it can be stored as a JSON object with keys x, y, z and w, and
 * converts implicitly to and from Quaternion. Reading an object sets any missing key to 0, so an
 * empty object yields (0,0,0,0) rather than the identity rotation.
 */
using UnityEngine;
using System;

namespace PelviVio
{
    /// <summary>
    /// Json to unity Quaternion helpers.
    /// </summary>
    [Serializable]
    public class JsonQuaternion : PelviVio.IJsonSerializable
    {
        [SerializeField]
        private Quaternion m_Value;

        public JsonQuaternion()
        {
            // new Quaternion() is the all-zero struct, not Quaternion.identity.
            m_Value = new Quaternion();
        }

        public JsonQuaternion(float x, float y, float z, float w)
        {
            m_Value = new Quaternion(x, y, z, w);
        }

        /// <summary>
        /// A null wrapper throws NullReferenceException on this conversion.
        /// </summary>
        public static implicit operator Quaternion(JsonQuaternion quaternion)
        {
            return quaternion.m_Value;
        }

        public static implicit operator JsonQuaternion(Quaternion quaternion)
        {
            return new JsonQuaternion() { m_Value = quaternion };
        }

        #region IJsonSerializable

        public void FromJsonObject(JsonObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            // Components are written straight into the stored struct field, and each absent key
            // becomes 0.
            m_Value.x = obj.Get("x", 0.0f);
            m_Value.y = obj.Get("y", 0.0f);
            m_Value.z = obj.Get("z", 0.0f);
            m_Value.w = obj.Get("w", 0.0f);

        }

        public JsonObject ToJsonObject()
        {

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
