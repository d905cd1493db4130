// Stand-in for the Post-processing Stack (v1) PostProcessingBehaviour: holds the profile, renders nothing.
namespace UnityEngine.PostProcessing
{
	public class PostProcessingBehaviour : MonoBehaviour
	{
		public PostProcessingProfile profile;
	}
}
