// A plain stand-in for the Unity engine: animators whose clips are data, sound, and art assets.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>An event of a clip: at this frame the method is sent to the animator's object.</summary>
    public class AnimationEvent
    {
        public int frame;
        public string functionName;
        public object parameter;
        public AnimationEvent(int frame, string functionName, object parameter = null)
        {
            this.frame = frame; this.functionName = functionName; this.parameter = parameter;
        }
    }

    public class AnimationClip
    {
        public int length;
        public AnimationEvent[] events;
    }

    /// <summary>Bools, each of which may play a clip: while true at the step the clip advances by speed frames and loops; while false it rests at its start.</summary>
    public class Animator : Behaviour
    {
        public float speed = 1;
        Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        Dictionary<string, float> frames = new Dictionary<string, float>();

        public void AddClip(string boolName, int length, params AnimationEvent[] events)
        {
            clips = new Dictionary<string, AnimationClip>(clips) { [boolName] = new AnimationClip { length = length, events = events } };
        }
        public bool GetBool(string name) { return bools.TryGetValue(name, out bool v) && v; }
        public void SetBool(string name, bool value) { bools[name] = value; }
        internal override void OnCloned()
        {
            bools = new Dictionary<string, bool>();
            frames = new Dictionary<string, float>();
        }

        internal override void Step()
        {
            foreach (var clip in clips.ToList())
            {
                frames.TryGetValue(clip.Key, out float from);
                if (!GetBool(clip.Key)) { frames[clip.Key] = 0; continue; }
                float to = from + speed;
                frames[clip.Key] = to % clip.Value.length;
                foreach (AnimationEvent e in clip.Value.events)
                {
                    if (!GetBool(clip.Key) || !gameObject.activeInHierarchy) break;
                    if ((e.frame >= from && e.frame < to) || (to > clip.Value.length && e.frame < to - clip.Value.length))
                        gameObject.SendMessage(e.functionName, e.parameter);
                }
            }
        }
    }

    public class AudioClip : Object
    {
        public float length = 0.1f;
    }

    public class AudioSource : Behaviour
    {
        float playingUntil;
        public bool isPlaying { get { return Time.time < playingUntil; } }
        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null) playingUntil = Math.Max(playingUntil, Time.time + clip.length);
        }
        internal override void OnCloned() { playingUntil = 0; }
    }

    public class Sprite : Object { }

    public class TextAsset : Object
    {
        public string text { get; private set; }
        public TextAsset(string text) { this.text = text; }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = string.Empty;
        public Color color = Color.white;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Slider : Behaviour { public float value; }
    public class Toggle : Behaviour { public bool isOn; }
    public class Dropdown : Behaviour { public int value; }
    public class InputField : Behaviour { public string text = string.Empty; }
}
