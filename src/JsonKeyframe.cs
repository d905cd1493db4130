using UnityEngine;
using System;
using System.Linq;
using PelviVio;

/// <summary>
/// Json to unity data helpers.
/// </summary>
public class JsonKeyframe : IJsonSerializable
{
    /// <summary>
    /// Shared instance; it has no setter but its keyframe can still be overwritten through
    /// FromJsonObject, which would affect every user.
    /// </summary>
    public static readonly JsonKeyframe Default = new JsonKeyframe();
    public static readonly JsonKeyframe[] DefaultArray = new JsonKeyframe[0];

    [SerializeField]
    private Keyframe m_Value;

    /// <summary>
    /// Default constructor for Json Keyframe.
    /// </summary>
    public JsonKeyframe()
    {
        m_Value = new Keyframe();
    }

    /// <summary>
    /// Constructor for Json Keyframe. sets the m_Value property to the value of the key parameter
    /// </summary>
    /// <param name="key">The Keyframe to apply to the Json Keyframe </param>
    public JsonKeyframe(Keyframe key)
    {
        m_Value = key;
    }
    /// <summary>
    /// Enables implicit casting from a JsonKeyframe to a Keyframe
    /// </summary>
    /// <param name="keyframe">The JsonKeyframe to convert</param>
    public static implicit operator Keyframe(JsonKeyframe keyframe)
    {
        return keyframe.m_Value;
    }

    /// <summary>
    /// Enables implicit casting from a Keyframe to a JsonKeyframe
    /// </summary>
    /// <param name="keyframe">The Keyframe to convert</param>
    public static implicit operator JsonKeyframe(Keyframe keyframe)
    {
        // Creates a fresh wrapper per conversion, so changes to the result never reach a shared
        // instance such as Default.
        return new JsonKeyframe() { m_Value = keyframe };
    }

    #region IJsonSerializable

    /// <summary>
    /// Overwrites the wrapped keyframe in place; fields not read here keep whatever the keyframe
    /// already held.
    /// </summary>
    public void FromJsonObject(JsonObject obj)
    {
        if (obj == null)
        {
            throw new ArgumentNullException("obj");
        }

        // Missing keys fall back to zero, so a partial object still loads and absent fields read
        // as 0 rather than failing.
        m_Value.time = obj.Get("time", 0.0f);
        m_Value.value = obj.Get("value", 0.0f);
        m_Value.inTangent = obj.Get("in_tangent", 0.0f);
        m_Value.outTangent = obj.Get("out_tangent", 0.0f);
    }

    public JsonObject ToJsonObject()
    {
        return new JsonObject()
            {
                {"time", m_Value.time},
                {"value", m_Value.value},
                {"in_tangent", m_Value.inTangent},
                {"out_tangent", m_Value.outTangent},
            };
    }

    #endregion
}
