// Stand-in for Unity's audio, particles and animator: an AudioSource plays for its clip's length
// (clips are silent placeholders made with AudioClip.Create) and prints each play, a ParticleSystem
// emits for its duration and stays alive for the particles' lifetime, an Animator keeps the state
// that its last trigger named.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = lengthSamples / (float)frequency };
        }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        [NonSerialized] bool playing;
        [NonSerialized] float startedAt;
        [NonSerialized] AudioClip lastPlayed;

        /// <summary>
        /// Sound runs on real time, so it is not slowed by Time.timeScale.
        /// </summary>
        public bool isPlaying => playing && clip != null && (loop || Time.unscaledTime - startedAt < clip.length);

        /// <summary>
        /// Prints the clip when it starts; restarting the clip already playing prints nothing.
        /// </summary>
        public void Play()
        {
            if (!isPlaying || clip != lastPlayed) StandIn.Host.Print("[audio] " + name + " plays " + (clip == null ? "nothing" : clip.name));
            lastPlayed = clip;
            playing = true;
            startedAt = Time.unscaledTime;
        }

        public void Stop()
        {
            if (playing) StandIn.Host.Print("[audio] " + name + " stops");
            playing = false;
        }

        public void Pause() => playing = false;
    }

    public sealed class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constantMax;
            public MinMaxCurve(float constant) { constantMax = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public float duration { get => system.duration; set => system.duration = value; }
            public bool loop { get => system.looping; set => system.looping = value; }
            public MinMaxCurve startLifetime { get => new MinMaxCurve(system.startLifetime); set => system.startLifetime = value.constantMax; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public bool enabled { get => system.emissionEnabled; set => system.emissionEnabled = value; }
        }

        public float duration = 1f;
        public bool looping;
        public float startLifetime = 1f;
        public bool emissionEnabled = true;
        public bool playOnAwake;
        [NonSerialized] bool played;
        [NonSerialized] bool stopped;
        [NonSerialized] float playedAt;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);

        float Age => Time.time - playedAt;

        public bool isEmitting => played && !stopped && emissionEnabled && (looping || Age < duration);

        public bool isPlaying => played && !stopped && (looping || Age < duration + startLifetime);

        public void Play() => Play(true);

        public void Play(bool withChildren)
        {
            if (isPlaying) return;
            played = true;
            stopped = false;
            playedAt = Time.time;
            if (withChildren) foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>()) if (child != this) child.Play(false);
        }

        public void Stop() => Stop(true);

        public void Stop(bool withChildren)
        {
            stopped = true;
            if (withChildren) foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>()) if (child != this) child.Stop(false);
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string state;
        internal AnimatorStateInfo(string state) { this.state = state; }
        public bool IsName(string name) => state == name;
    }

    public sealed class Animator : Behaviour
    {
        /// <summary>
        /// The controller is not here: the state is the one the last trigger leads to, named
        /// "<trigger>" unless the prefab maps the trigger to another state.
        /// </summary>
        public string state = "Idle";
        public string[] triggerStates = new string[0];

        public void SetTrigger(string trigger)
        {
            state = trigger;
            for (int i = 0; i + 1 < triggerStates.Length; i += 2)
            {
                if (triggerStates[i] == trigger) state = triggerStates[i + 1];
            }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(state);
    }
}
