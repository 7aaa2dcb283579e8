// Stand-in for the Unity engine's audio source and mixer group: the mixer group is only carried.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public Audio.AudioMixerGroup outputAudioMixerGroup;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }
}
