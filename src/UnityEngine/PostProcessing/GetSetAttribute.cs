namespace UnityEngine.PostProcessing
{
    // Use with SerializedPropertyDrawer (<see cref="BasePropertyDrawer"/>) to specify how SerializedProperty should be retrieved
    // and what name would be undo record. It's necessary if you want to use the default property drawer and the default inspector.
    public sealed class GetSetAttribute : PropertyAttribute
    {
        public readonly string name;
        /// <summary>
        /// A public flag that this class only stores and never sets.
        /// </summary>
        public bool dirty;

        public GetSetAttribute(string name)
        {
            this.name = name;
        }
    }
}
