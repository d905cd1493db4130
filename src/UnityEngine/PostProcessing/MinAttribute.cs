namespace UnityEngine.PostProcessing
{
    /// <summary>
    /// Specify the minimum allowed value of a numeric type <see cref="PropertyAttribute"/>
    /// </summary>
    public sealed class MinAttribute : PropertyAttribute
    {
        /// <summary>
        /// Kept as a float for every numeric type, so Min(0) on an int field gives 0f.
        /// </summary>
        public readonly float min;

        /// <summary>
        /// Specify the minimum allowed value of a numeric type <see cref="PropertyAttribute"/>
        /// </summary>
        /// <param name="min">The allowed minimum</param>
        public MinAttribute(float min)
        {
            this.min = min;
        }
    }
}
