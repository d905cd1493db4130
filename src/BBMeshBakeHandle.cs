/// <summary>
/// Handle to one mesh taking part in a bake (see IMeshBakable).
/// </summary>
public class BBMeshBakeHandle
{
}
