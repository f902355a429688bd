// Stand-in for the engine: audio as plain state. Nothing is heard; what was played can be read.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length;
        public AudioClip(string pName, float pLength) { name = pName; length = pLength; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public float pitch = 1;
        public bool loop;
        public float dopplerLevel = 1;
        // Host side: every clip played, by Play or PlayOneShot, in order.
        public List<AudioClip> played = new List<AudioClip>();
        bool mPlaying;
        float mEnd;

        public bool isPlaying { get { return mPlaying && (loop || Time.time < mEnd); } }

        public void Play()
        {
            played.Add(clip);
            if (clip == null) return;
            mPlaying = true;
            mEnd = Mathf.Max(mEnd, Time.time + clip.length);
        }

        public void PlayOneShot(AudioClip pClip)
        {
            played.Add(pClip);
            if (pClip == null) return;
            mPlaying = true;
            mEnd = Mathf.Max(mEnd, Time.time + pClip.length);
        }

        public void Stop() { mPlaying = false; mEnd = 0; }

        internal override Component CloneFor(GameObject pOwner)
        {
            AudioSource a = (AudioSource)base.CloneFor(pOwner);
            a.played = new List<AudioClip>();
            return a;
        }
    }
}
