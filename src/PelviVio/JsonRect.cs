/*
 * Wraps a Unity Rect for JSON storage as x, y, width and height, with implicit conversion both
 * ways. FromJsonObject overwrites all four values, using 0 for any absent key, and ToJsonObject
 * writes the same four keys, so a value round-trips.
 */
using UnityEngine;
using System;

namespace PelviVio
{
    /// <summary>
    /// Json to unity Rect helpers.
    /// </summary>
    [Serializable]
    public class JsonRect : PelviVio.IJsonSerializable
    {
        [SerializeField]
        private Rect m_Value;

        public JsonRect()
        {
            m_Value = new Rect();
        }

        /// <summary>
        /// Unity's Rect takes left and top as its x and y position.
        /// </summary>
        public JsonRect(float left, float top, float width, float height)
        {
            m_Value = new Rect(left, top, width, height);
        }

        public JsonRect(Rect source)
        {
            // Copies through Rect's copy constructor, so position and size match source.
            m_Value = new Rect(source);
        }

        public static implicit operator Rect(JsonRect rect)
        {
            return rect.m_Value;
        }

        public static implicit operator JsonRect(Rect rect)
        {
            return new JsonRect() { m_Value = rect };
        }

        #region IJsonSerializable

        public void FromJsonObject(JsonObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            // Rect stores its size separately from its position, so setting x and y here does not
            // change width or height.
            m_Value.x = obj.Get("x", 0.0f);
            m_Value.y = obj.Get("y", 0.0f);
            m_Value.width = obj.Get("width", 0.0f);
            m_Value.height = obj.Get("height", 0.0f);

        }

        public JsonObject ToJsonObject()
        {

            return new JsonObject()
            {
                {"x", m_Value.x},
                {"y", m_Value.y},
                {"width", m_Value.width},
                {"height", m_Value.height},
            };
        }

        #endregion

    }
}
