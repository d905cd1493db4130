/*
 * Carries a metric's new value, previous value and their difference, and calls the inherited
 * SendMessage once those fields are set, so constructing it or calling Send both dispatch it.
 */
using UnityEngine;

public class MessageProfileMetricChanged : Message
{
    public string metricName;
    public float metricValue;
    public float metricLastValue;
    public float metricValueDifference;

    public MessageProfileMetricChanged(string metricName, float metricValue, float metricLastValue)
    {
        this.metricName = metricName;
        this.metricValue = metricValue;
        this.metricLastValue = metricLastValue;
        this.metricValueDifference = this.metricValue - this.metricLastValue;

        SendMessage();
    }

    public bool Encompasses(float value)
    {
        // True only when value lies in (last, new]: going from 4 to 6 it holds for 5 and 6 but not
        // for 4, and a decrease never matches.
        return metricLastValue < value && metricValue >= value;
    }

    public static MessageProfileMetricChanged Send(string metricName, float metricValue, float metricLastValue)
    {
        return new MessageProfileMetricChanged(metricName, metricValue, metricLastValue);
    }
}
