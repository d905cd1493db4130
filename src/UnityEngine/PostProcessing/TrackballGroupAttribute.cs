namespace UnityEngine.PostProcessing
{
    /// <summary>
    /// Specify a trackball group drawer to be used in <see cref="BasePropertyDrawer"/>
    /// </summary>
    public sealed class TrackballGroupAttribute : PropertyAttribute
    {
    }
}
