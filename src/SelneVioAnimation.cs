/// <summary>
/// One running juice, kept in SelneVio.juices from its start until it ends, is stopped or skipped.
/// </summary>
public class SelneVioAnimation
{
	public object target;
	public string identifier;
	public SelneVio.JuiceFunction function;
	public SelneVioOptions options;
	/// <summary>
	/// Seconds on the juice's own clock since the current delay or pass began.
	/// </summary>
	public float elapsed;
	public bool done;

	public SelneVioAnimation(object target, SelneVio.JuiceFunction function, SelneVioOptions options)
	{
		this.target = target;
		this.function = function;
		this.options = options;
		identifier = options.identifier;
	}
}
