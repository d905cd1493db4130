namespace UnityEngine.PostProcessing
{
    /// <summary>
    /// Specify a trackball drawer to be used in <see cref="BasePropertyDrawer"/>
    /// </summary>
    public sealed class TrackballAttribute : PropertyAttribute
    {
        /// <summary>
        /// A method name, stored as given, for the trackball drawer.
        /// </summary>
        public readonly string method;

        public TrackballAttribute(string method)
        {
            this.method = method;
        }
    }
}
