/// <summary>
/// No range is enforced here; each implementer decides which ints are valid.
/// </summary>
public interface IVariable
{
    /// <summary>
    /// Set the variant on the given class
    /// </summary>
    /// <param name="variant">Variant mode to use, specific to each implementation</param>
    void SetVariant(int variant);
}
