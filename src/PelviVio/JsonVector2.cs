/*
 * Wraps a Unity Vector2 for JSON storage under keys x and y, and converts implicitly to and from
 * Vector2. FromJsonObject overwrites both components, using 0 where a key is absent, and
 * ToJsonObject writes the same two keys back.
 */
using UnityEngine;
using System;

namespace PelviVio
{
    /// <summary>
    /// Json to unity Vector2 helpers.
    /// </summary>
    [Serializable]
    public class JsonVector2 : IJsonSerializable
    {
        [SerializeField]
        private Vector2 m_Value;

        public JsonVector2()
        {
            m_Value = new Vector2();
        }

        public JsonVector2(float x, float y)
        {
            m_Value = new Vector2(x, y);
        }

        public static implicit operator Vector2(JsonVector2 vector2)
        {
            // A null wrapper throws NullReferenceException on this implicit conversion.
            return vector2.m_Value;
        }

        public static implicit operator JsonVector2(Vector2 vector2)
        {
            return new JsonVector2() { m_Value = vector2 };
        }

        #region IJsonSerializable

        public void FromJsonObject(JsonObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            // An empty object resets the value to (0, 0), because every component is replaced.
            m_Value.x = obj.Get("x", 0.0f);
            m_Value.y = obj.Get("y", 0.0f);
        }

        public JsonObject ToJsonObject()
        {

            return new JsonObject()
            {
                {"x", m_Value.x},
                {"y", m_Value.y},
            };
        }

        #endregion
    }
}
