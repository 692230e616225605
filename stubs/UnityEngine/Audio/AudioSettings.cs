// Stand-in for Unity's AudioSettings (own code, from what src/ calls): the audio clock, which here
// is the unscaled game clock that AudioSource.PlayScheduled reads.
namespace UnityEngine
{
    public static class AudioSettings
    {
        public static double dspTime { get { return Time.realtimeSinceStartup; } }
    }
}
