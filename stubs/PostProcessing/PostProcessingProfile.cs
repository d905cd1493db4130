// Stand-in for the Post-processing Stack (v1) PostProcessingProfile: an asset the game only assigns, so it holds no settings.
namespace UnityEngine.PostProcessing
{
	public class PostProcessingProfile : ScriptableObject
	{
	}
}
