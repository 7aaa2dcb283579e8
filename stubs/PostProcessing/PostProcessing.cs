// Stand-in for the post-processing package the game ships: a behaviour on the camera whose
// profile holds the bloom settings, lens dirt among them.
namespace UnityEngine.PostProcessing
{
    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }

    public class PostProcessingProfile : Object
    {
        public BloomModel bloom = new BloomModel();
    }

    public class BloomModel
    {
        public Settings m_Settings;

        public struct BloomSettings
        {
            public float intensity;
            public float threshold;
        }

        public struct LensDirtSettings
        {
            public float intensity;
        }

        public struct Settings
        {
            public BloomSettings bloom;
            public LensDirtSettings lensDirt;
        }
    }
}
