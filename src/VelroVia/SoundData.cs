/*
 * A sound object wrapping an AudioSource together with playback settings for replay, looping,
 * delay and volume, plus a pause flag. RequireComponent makes Unity add an AudioSource when this
 * is added in the editor, but the audio field still has to be assigned.
 */
using UnityEngine;

namespace VelroVia
{
    [RequireComponent(typeof(AudioSource))]
    public class SoundData : MonoBehaviour
    {
        public AudioSource audio;

        /// <summary>强制重新播放</summary>
        public bool isForceReplay;

        /// <summary>是否循环</summary>
        public bool isLoop;

        /// <summary>多少时间之后</summary>
        public ulong delay;

        /// <summary>音量 </summary>
        public float volume = 1;

        /// <summary>
        /// 获得音频组件 方便使用
        /// </summary>
        public AudioSource GetAudio()
        {
            return audio;
        }

        /// <summary>
        /// 是否播放中
        /// </summary>
        public bool IsPlaying
        {
            get
            {
                // Returns false rather than throwing when no AudioSource is assigned.
                return audio != null && audio.isPlaying;
            }
        }

        /// <summary>
        /// 设置是否暂停
        /// </summary>
        public bool IsPause { get; set; }

        /// <summary>
        /// 销毁自己
        /// </summary>
        public void Dispose()
        {
            // Destroys the whole GameObject, the AudioSource included, at the end of the frame.
            Destroy(gameObject);
        }

        public bool Mute
        {
            get
            {
                // Unlike IsPlaying, Mute reads and writes audio directly and needs it assigned.
                return audio.mute;
            }
            set
            {
                audio.mute = value;
            }
        }
    }
}
