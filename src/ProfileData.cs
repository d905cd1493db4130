/*
 * Serves as the base for saved profile state: Initialize stores the slot index, and subclasses
 * override FromJsonObject and ToJsonObject to read and write their own fields. Static Load helpers
 * read typed values or arrays from a JsonObject with fallbacks, and SaveData overloads wrap values
 * as JSON primitives or arrays. A pair of methods packs an int list to base64 and back. The nested
 * Metric and MetricInt classes keep named counters in a dictionary. Set and Add send a
 * MessageProfileMetricChanged with the new and previous value, while SetMaximum and SetMinimum
 * send one only when an existing value changes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using PelviVio;
using System.IO;

/// <summary>
/// Base class to store save/load profile data settings.
/// </summary>
[Serializable]
public class ProfileData : PelviVio.IJsonSerializable
{
    /// <summary>
    /// These are shared empty defaults handed to JsonObject.Get. The Load*Data helpers copy the
    /// result into a new List, so a returned list is never one of these shared arrays.
    /// </summary>
    static public int[] EmptyIntData = new int[0];
    static public float[] EmptyFloatData = new float[0];
    static public string[] EmptyStringData = new string[0];
    static public bool[] EmptyBoolData = new bool[0];

    [Serializable]
    public class Metric
    {
        public Dictionary<string, float> metrics;

        public Metric()
        {
            metrics = new Dictionary<string, float>();
        }

        /// <summary>
        /// Builds the dictionary from a JSON object of name/number pairs. A JSON null gives an
        /// empty set, and entries that are not primitives, such as nested objects or arrays, are
        /// skipped rather than failing the load.
        /// </summary>
        public Metric(PelviVio.JsonElement jsonElement)
        {
            metrics = new Dictionary<string, float>();

            if (jsonElement.IsJsonNull)
            {
                return;
            }

            JsonObject obj = jsonElement.AsJsonObject();
            foreach (KeyValuePair<string, JsonElement> entry in obj)
            {
                if (entry.Value.IsJsonPrimitive)
                {
                    metrics.Add(entry.Key, entry.Value.AsFloat());
                }
            }
        }

        public PelviVio.JsonElement ToJson()
        {
            return Json.ElementFromObject(metrics);
        }

        /// <summary>
        /// Adds to an existing value and reports it: 3 plus 2 stores 5 and sends (5, last 3). A
        /// missing name is handled by MetricSet, so adding 2 stores 2 and reports a previous value
        /// of 0.
        /// </summary>
        public float MetricAdd(string metricName, float metricValue)
        {
            if (metrics == null || metrics.ContainsKey(metricName) == false)
            {
                return MetricSet(metricName, metricValue);
            }

            // The old value has to be read before the += so that the message can carry it.
            float lastValue = metrics[metricName];
            metrics[metricName] += metricValue;

            MessageProfileMetricChanged.Send(metricName, metrics[metricName], lastValue);

            return metrics[metricName];
        }

        /// <summary>
        /// Stores the value whether or not it changed and always sends a message. A new name
        /// reports a previous value of 0, and setting 5 over 5 sends a difference of 0.
        /// </summary>
        public float MetricSet(string metricName, float metricValue)
        {
            // Recreates the dictionary if it was replaced with null, which lets MetricAdd,
            // MetricSetMaximum and MetricSetMinimum forward here when the dictionary is null.
            if (metrics == null)
            {
                metrics = new Dictionary<string, float>();
            }

            float lastValue = 0.0f;

            if (metrics.ContainsKey(metricName))
            {
                lastValue = metrics[metricName];
                metrics[metricName] = metricValue;
            }
            else
            {
                metrics.Add(metricName, metricValue);
            }
            
            MessageProfileMetricChanged.Send(metricName, metricValue, lastValue);
            
            return metricValue;
        }

        /// <summary>
        /// Keeps the larger value: a stored 10 given 7 stays 10 and sends nothing, while given 12
        /// it stores 12 and sends (12, last 10). A missing name is set outright.
        /// </summary>
        public float MetricSetMaximum(string metricName, float metricValue)
        {
            if (metrics == null || metrics.ContainsKey(metricName) == false)
            {
                return MetricSet(metricName, metricValue);
            }

            float lastValue = metrics[metricName];
            metrics[metricName] = Mathf.Max(metrics[metricName], metricValue);

            if (lastValue != metrics[metricName])
            {
                MessageProfileMetricChanged.Send(metricName, metrics[metricName], lastValue);
            }

            return metrics[metricName];
        }

        /// <summary>
        /// Mirrors MetricSetMaximum but keeps the smaller value: a stored 10 given 12 is unchanged
        /// and silent, while given 7 it stores 7 and sends (7, last 10).
        /// </summary>
        public float MetricSetMinimum(string metricName, float metricValue)
        {
            if (metrics == null || metrics.ContainsKey(metricName) == false)
            {
                return MetricSet(metricName, metricValue);
            }

            float lastValue = metrics[metricName];
            metrics[metricName] = Mathf.Min(metrics[metricName], metricValue);

            if (lastValue != metrics[metricName])
            {
                MessageProfileMetricChanged.Send(metricName, metrics[metricName], lastValue);
            }

            return metrics[metricName];
        }

        /// <summary>
        /// Reads without inserting, so a missing name leaves the dictionary unchanged and returns
        /// defaultValue.
        /// </summary>
        public float MetricGet(string metricName, float defaultValue)
        {
            if (metrics == null || metrics.ContainsKey(metricName) == false)
            {
                return defaultValue;
            }

            return metrics[metricName];
        }

        public void Clear()
        {
            if (metrics != null)
            {
                metrics.Clear();
            }
        }

        public void Remove(string name)
        {
            if (metrics != null && metrics.ContainsKey(name))
            {
                metrics.Remove(name);
            }
        }

        /// <summary>
        /// Keeps only the listed names and drops the rest: with a, b and c stored and names [a], b
        /// and c are removed, each logged after a single "Remove" line.
        /// </summary>
        public void Mask(List<string> names)
        {
            // Keys are copied into a separate list first, because removing from a Dictionary while
            // enumerating it throws InvalidOperationException.
            var removeList = new List<string>();

            foreach (KeyValuePair<string, float> pair in metrics)
            {
                removeList.Add(pair.Key);
            }

            removeList.RemoveAll(m => names.Contains(m));

            if (removeList.Count > 0)
            {
                Debug.Log("Remove");

                removeList.ForEach(m =>
                {
                    metrics.Remove(m);
                    Debug.Log(m);
                });
            }

        }

        /// <summary>
        /// Logs every pair on one line, for example "Dump: speed : 1.5, jumps : 2".
        /// </summary>
        public void Dump()
        {
            List<string> temp = new List<string>();

            foreach (KeyValuePair<string, float> pair in metrics)
            {
                temp.Add(string.Format("{0} : {1}", pair.Key, pair.Value));
            }

            Debug.Log(string.Format("Dump: {0}", string.Join(", ", temp.ToArray())));
        }
    }

    /// <summary>
    /// Integer counterpart of Metric, with the same rules for adding, setting, bounds and messages.
    /// The int values are passed to the message as floats.
    /// </summary>
    [Serializable]
    public class MetricInt
    {
        public Dictionary<string, int> metrics;

        public MetricInt()
        {
            metrics = new Dictionary<string, int>();
        }

        /// <summary>
        /// Reads each primitive entry with AsInt. Non-primitive entries are skipped, and a JSON
        /// null leaves the set empty.
        /// </summary>
        public MetricInt(PelviVio.JsonElement jsonElement)
        {
            metrics = new Dictionary<string, int>();

            if (jsonElement.IsJsonNull)
            {
                return;
            }

            JsonObject obj = jsonElement.AsJsonObject();
            foreach (KeyValuePair<string, JsonElement> entry in obj)
            {
                if (entry.Value.IsJsonPrimitive)
                {
                    metrics.Add(entry.Key, entry.Value.AsInt());
                }
            }
        }

        public int Count { get { return metrics.Count; } }

        public PelviVio.JsonElement ToJson()
        {
            return Json.ElementFromObject(metrics);
        }

        /// <summary>
        /// Works like Metric.MetricAdd, except the new total is returned widened to float: 3 plus 2
        /// returns 5.0.
        /// </summary>
        public float MetricAdd(string metricName, int metricValue)
        {
            if (metrics == null || metrics.ContainsKey(metricName) == false)
            {
                return MetricSet(metricName, metricValue);
            }

            int lastValue = metrics[metricName];
            metrics[metricName] += metricValue;

            MessageProfileMetricChanged.Send(metricName, metrics[metricName], lastValue);

            return metrics[metricName];
        }

        public int MetricSet(string metricName, int metricValue)
        {
            if (metrics == null)
            {
                metrics = new Dictionary<string, int>();
            }

            int lastValue = 0;

            if (metrics.ContainsKey(metricName))
            {
                lastValue = metrics[metricName];
                metrics[metricName] = metricValue;
            }
            else
            {
                metrics.Add(metricName, metricValue);
            }

            MessageProfileMetricChanged.Send(metricName, metricValue, lastValue);

            return metricValue;
        }

        public int MetricSetMaximum(string metricName, int metricValue)
        {
            if (metrics == null || metrics.ContainsKey(metricName) == false)
            {
                return MetricSet(metricName, metricValue);
            }

            int lastValue = metrics[metricName];
            metrics[metricName] = Mathf.Max(metrics[metricName], metricValue);

            if (lastValue != metrics[metricName])
            {
                MessageProfileMetricChanged.Send(metricName, metrics[metricName], lastValue);
            }

            return metrics[metricName];
        }

        public int MetricSetMinimum(string metricName, int metricValue)
        {
            if (metrics == null || metrics.ContainsKey(metricName) == false)
            {
                return MetricSet(metricName, metricValue);
            }

            int lastValue = metrics[metricName];
            metrics[metricName] = Mathf.Min(metrics[metricName], metricValue);

            if (lastValue != metrics[metricName])
            {
                MessageProfileMetricChanged.Send(metricName, metrics[metricName], lastValue);
            }

            return metrics[metricName];
        }

        /// <summary>
        /// Unlike Metric.MetricGet, the default here is optional and is 0.
        /// </summary>
        public int MetricGet(string metricName, int defaultValue = 0)
        {
            if (metrics == null || metrics.ContainsKey(metricName) == false)
            {
                return defaultValue;
            }

            return metrics[metricName];
        }

        public void Dump()
        {
            List<string> temp = new List<string>();

            foreach (KeyValuePair<string, int> pair in metrics)
            {
                temp.Add(string.Format("{0} : {1}", pair.Key, pair.Value));
            }

            Debug.Log(string.Format("Dump: {0}", string.Join(", ", temp.ToArray())));
        }
    }

    /// <summary>
    /// Slot number of this profile, assigned by Initialize.
    /// </summary>
    public int index;

    /// <summary>
    /// Default constructor for ProfileData
    /// </summary>
    public ProfileData()
    {
    }

    /// <summary>
    /// Returns a fresh list, which is empty when the key is absent, so changes to it never touch
    /// the shared empty array.
    /// </summary>
    public static List<int> LoadIntData(JsonObject jsonObject, string dataName)
    {
        return new List<int>(jsonObject.Get(dataName, EmptyIntData));
    }

    public static List<float> LoadFloatData(JsonObject jsonObject, string dataName)
    {
        return new List<float>(jsonObject.Get(dataName, EmptyFloatData));
    }

    public static List<string> LoadStringData(JsonObject jsonObject, string dataName)
    {
        return new List<string>(jsonObject.Get(dataName, EmptyStringData));
    }

    public static List<bool> LoadBoolData(JsonObject jsonObject, string dataName)
    {
        return new List<bool>(jsonObject.Get(dataName, EmptyBoolData));
    }

    /// <summary>
    /// Only LoadInt takes a caller default. LoadFloat, LoadString and LoadBool fall back to 0, an
    /// empty string and false.
    /// </summary>
    public static int LoadInt(JsonObject jsonObject, string dataName, int defaultValue = 0)
    {
        return jsonObject.Get(dataName, defaultValue);
    }

    public static float LoadFloat(JsonObject jsonObject, string dataName)
    {
        return jsonObject.Get(dataName, 0.0f);
    }

    public static string LoadString(JsonObject jsonObject, string dataName)
    {
        return jsonObject.Get(dataName, string.Empty);
    }

    public static bool LoadBool(JsonObject jsonObject, string dataName)
    {
        return jsonObject.Get(dataName, false);
    }
    
    /// <summary>
    /// Each SaveData overload wraps one value as a JsonPrimitive, the inverse of the matching Load
    /// helper.
    /// </summary>
    public static JsonElement SaveData(int data)
    {
        return new JsonPrimitive(data);
    }

    public static JsonElement SaveData(string data)
    {
        return new JsonPrimitive(data);
    }
    
    public static JsonElement SaveData(float data)
    {
        return new JsonPrimitive(data);
    }
    
    public static JsonElement SaveData(bool data)
    {
        return new JsonPrimitive(data);
    }

    /// <summary>
    /// The list overloads wrap the list as a JsonArray, which LoadIntData and its siblings read
    /// back as arrays.
    /// </summary>
    public static JsonElement SaveData(List<int> data)
    {
        return new JsonArray(data); 
    }

    public static JsonElement SaveData(List<string> data)
    {
        return new JsonArray(data);
    }

    public static JsonElement SaveData(List<float> data)
    {
        return new JsonArray(data);
    }

    public static JsonElement SaveData(List<bool> data)
    {
        return new JsonArray(data);
    }

    /// <summary>
    /// Packs each int as four little-endian bytes and base64-encodes the result: [1] gives bytes 01
    /// 00 00 00 and the text "AQAAAA==".
    /// </summary>
    public static string ToBase64String(List<int> data)
    {
        byte[] temp;

        using (MemoryStream stream = new MemoryStream())
        {
            using (BinaryWriter writer = new BinaryWriter(stream))
            { 
                for (int i = 0; i < data.Count; ++i)
                {
                    writer.Write(data[i]);
                }

                temp = stream.ToArray();
            }
        }

        return Convert.ToBase64String(temp);
    }

    /// <summary>
    /// Reverses ToBase64String by reading bytes/4 ints, so "AQAAAA==" gives [1] and any 1 to 3
    /// trailing bytes are ignored. Text that is not valid base64 throws FormatException.
    /// </summary>
    public static List<int> LoadIntData(string base64String)
    {
        int[] temp = null;
        byte[] bytes = null;

        bytes = Convert.FromBase64String(base64String);

        // Integer division fixes the count up front, so 10 bytes yield 2 ints.
        temp = new int[bytes.Length / 4];

        using (MemoryStream stream = new MemoryStream(bytes))
        {
            using (BinaryReader reader = new BinaryReader(stream))
            {
                for (int i = 0; i < temp.Length; ++i)
                {
                    temp[i] = reader.ReadInt32();
                }
            }
        }

        return new List<int>(temp);
    }


    #region IJsonSerializable

    /// <summary>
    /// The base only records the slot number, and overrides can reset their own fields here.
    /// </summary>
    public virtual void Initialize(int index)
    {
        this.index = index;
    }

    /// <summary>
    /// abstract base class method. Needs overrides.
    /// </summary>
    public virtual void FromJsonObject(JsonObject obj)
    {
        
    }

    /// <summary>
    /// abstract base class method. Needs overrides.
    /// </summary>
    public virtual JsonObject ToJsonObject()
    {
        // The base writes no fields, so a subclass that does not override this saves an empty
        // object.
        JsonObject obj = new JsonObject();
        return obj;
    }

    #endregion
}
