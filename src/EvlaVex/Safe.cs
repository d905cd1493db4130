namespace EvlaVex
{
    /// <summary>
    /// Names for diagnostic text that never throw.
    /// </summary>
    public static class Safe
    {
        /// <summary>
        /// Gets a printable name: the qualified name of a state, "null" for null, otherwise ToString().
        /// </summary>
        /// <returns>The name.</returns>
        /// <param name="obj">Any object, null included.</param>
        public static string Name(object obj)
        {
            if (obj == null)
            {
                return "null";
            }
            ZalmeLio.IState state = obj as ZalmeLio.IState;
            return state != null ? state.QualifiedName : obj.ToString();
        }
    }
}
