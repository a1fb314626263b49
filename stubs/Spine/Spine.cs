// Stand-in for the Spine runtime (Spine, Spine.Unity): an AnimationState with tracks of
// TrackEntry, advanced each frame by the time scales, firing Complete when an entry reaches its
// end (each loop for a looping one); a Skeleton with its colour. The art is not here, so every
// animation has the same placeholder length.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class Animation
    {
        public const float PlaceholderLength = 1.5f;
        public Animation(string name) { this.name = name; }
        public string name { get; }
        public string Name => name;
        public float Duration => PlaceholderLength;
    }

    public class TrackEntry
    {
        internal float trackTime;
        public TrackEntry(Animation animation, bool loop) { this.animation = animation; Loop = loop; }
        public Animation animation { get; }
        public Animation Animation => animation;
        public bool Loop { get; set; }
        public float timeScale { get; set; } = 1f;
        public float TimeScale { get => timeScale; set => timeScale = value; }
        public float TrackTime => trackTime;
        public float AnimationEnd => animation.Duration;

        /// <summary>
        /// Where the animation is: wrapped for a looping entry, held at the end for another.
        /// </summary>
        public float AnimationTime => Loop ? trackTime % AnimationEnd : Math.Min(trackTime, AnimationEnd);
    }

    public delegate void TrackEntryDelegate(TrackEntry trackEntry);

    public class AnimationState
    {
        readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();
        public float TimeScale { get; set; } = 1f;
        public event TrackEntryDelegate Complete;

        /// <summary>
        /// Any name makes a new animation here, whereas Spine throws when the skeleton data has no
        /// animation of that name; the entry already on the track is replaced at once, with no
        /// mixing from it.
        /// </summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            TrackEntry entry = new TrackEntry(new Animation(animationName), loop);
            tracks[trackIndex] = entry;
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex) => tracks.TryGetValue(trackIndex, out TrackEntry e) ? e : null;

        public void Update(float delta)
        {
            foreach (KeyValuePair<int, TrackEntry> track in new List<KeyValuePair<int, TrackEntry>>(tracks))
            {
                TrackEntry entry = track.Value;
                float before = entry.trackTime;
                entry.trackTime += delta * TimeScale * entry.timeScale;
                float end = entry.AnimationEnd;
                bool completed = entry.Loop ? (int)(entry.trackTime / end) > (int)(before / end) : before < end && entry.trackTime >= end;
                if (completed && Complete != null) Complete(entry);
            }
        }
    }

    public class Skeleton
    {
        public float R = 1, G = 1, B = 1, A = 1;

        public void SetColor(Color color)
        {
            R = color.r;
            G = color.g;
            B = color.b;
            A = color.a;
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        public float timeScale = 1f;
        [NonSerialized] AnimationState stateField;
        [NonSerialized] Skeleton skeletonField;

        public AnimationState state => stateField ?? (stateField = new AnimationState());
        public AnimationState AnimationState => state;
        public Skeleton skeleton => skeletonField ?? (skeletonField = new Skeleton());

        void Update() => state.Update(Time.deltaTime * timeScale);
    }

    public class SkeletonGraphic : UnityEngine.UI.MaskableGraphic
    {
        public float timeScale = 1f;
        [NonSerialized] AnimationState stateField;

        public AnimationState AnimationState => stateField ?? (stateField = new AnimationState());

        void Update() => AnimationState.Update(Time.deltaTime * timeScale);
    }
}
