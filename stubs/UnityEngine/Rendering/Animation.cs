// Stand-in for the Unity engine's animation (UnityEngine): Animator with its parameters, triggers and speed, AnimatorStateInfo,
// AnimationEvent, the legacy Animation, AnimationClip and RuntimeAnimatorController. There is no animation data: an Animator
// has no clips until the example gives it some with the stand-in hook AddClip (a clip's length and its animation events).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class AnimationEvent
    {
        public float time;
        public string functionName, stringParameter;
        public float floatParameter;
        public int intParameter;
        public Object objectReferenceParameter;
    }

    public struct AnimatorStateInfo
    {
        internal string name;
        public int fullPathHash => Animator.StringToHash("Base Layer." + name);
        public int shortNameHash => Animator.StringToHash(name);
        public int nameHash => fullPathHash;
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public float speed { get; internal set; }
        public bool IsName(string n) => n == name || n == "Base Layer." + name;
    }

    public class RuntimeAnimatorController : Object { }

    public class AnimationClip : Object
    {
        public bool legacy;
        public WrapMode wrapMode;
    }

    public class Animator : Behaviour
    {
        class Clip { public string name; public float length; public AnimationEvent[] events; }

        public float speed = 1f;
        public bool applyRootMotion;
        public RuntimeAnimatorController runtimeAnimatorController;
        Dictionary<int, Clip> clips = new Dictionary<int, Clip>();
        [NonSerialized] Dictionary<int, float> values = new Dictionary<int, float>();
        [NonSerialized] HashSet<int> triggers = new HashSet<int>();
        [NonSerialized] Clip current;
        [NonSerialized] float stateTime;
        [NonSerialized] int nextEvent;

        /// <summary>The engine's name hash: the CRC-32 of the name's UTF-8 bytes.</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320u & (0u - (crc & 1u)));
            }
            return (int)~crc;
        }

        /// <summary>Stand-in hook: the clip that a trigger of this name (or Play of this state) starts: its length in seconds and its
        /// animation events, each sent to this object's scripts when the clip's time (game time × speed) reaches it.</summary>
        public void AddClip(string trigger, float length, params AnimationEvent[] events)
            => clips[StringToHash(trigger)] = new Clip { name = trigger, length = length, events = events.OrderBy(e => e.time).ToArray() };

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id) => triggers.Add(id);
        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
        public void ResetTrigger(int id) => triggers.Remove(id);
        public void SetBool(string name, bool value) => values[StringToHash(name)] = value ? 1f : 0f;
        public void SetBool(int id, bool value) => values[id] = value ? 1f : 0f;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => triggers.Contains(id) || GetFloat(id) != 0f;
        public void SetFloat(string name, float value) => values[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => values[id] = value;
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => values.TryGetValue(id, out float v) ? v : 0f;
        public void SetInteger(string name, int value) => values[StringToHash(name)] = value;
        public void SetInteger(int id, int value) => values[id] = value;
        public int GetInteger(string name) => (int)GetFloat(name);
        public int GetInteger(int id) => (int)GetFloat(id);

        /// <summary>True for the states of the clips given with AddClip, by short name or full path.</summary>
        public bool HasState(int layerIndex, int stateID)
            => clips.Values.Any(c => StringToHash(c.name) == stateID || StringToHash("Base Layer." + c.name) == stateID);

        /// <summary>The state of the clip started last (by trigger or Play), with its time.</summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
            => new AnimatorStateInfo { name = current?.name ?? "", length = current?.length ?? 0f, speed = speed, normalizedTime = current != null && current.length > 0 ? stateTime / current.length : 0f };

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
            clips.TryGetValue(StringToHash(stateName), out Clip c);
            Start(c ?? new Clip { name = stateName, events = new AnimationEvent[0] });
            stateTime = normalizedTime > 0 ? normalizedTime * current.length : 0f;
        }

        void Start(Clip c) { current = c; stateTime = 0f; nextEvent = 0; }

        /// <summary>Consumes the triggers that start a clip, then runs the current clip on by dt × speed, sending its due events.</summary>
        internal void Advance(float dt)
        {
            foreach (int id in triggers.ToArray())
                if (clips.TryGetValue(id, out Clip c)) { triggers.Remove(id); Start(c); }
            if (current == null) return;
            stateTime += dt * speed;
            Clip playing = current;
            while (current == playing && nextEvent < playing.events.Length && playing.events[nextEvent].time <= stateTime)
                Fire(playing.events[nextEvent++]);
        }

        void Fire(AnimationEvent e)
        {
            bool any = false;
            foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
            {
                var m = Engine.FindMethod(mb.GetType(), e.functionName);
                if (m == null) continue;
                any = true;
                var ps = m.GetParameters();
                Type t = ps.Length > 0 ? ps[0].ParameterType : null;
                object arg = t == null ? null : t == typeof(float) ? e.floatParameter : t == typeof(int) ? e.intParameter
                    : t == typeof(string) ? e.stringParameter : t == typeof(AnimationEvent) ? e : (object)e.objectReferenceParameter;
                Engine.Send(mb, e.functionName, t == null ? null : new[] { arg });
            }
            if (!any) Debug.LogError("'" + name + "' AnimationEvent '" + e.functionName + "' has no receiver! Are you missing a component?");
        }

        internal static void AdvanceAll()
        {
            foreach (Animator a in Engine.AllComponents<Animator>())
                if (a.enabled && !a.destroyed) a.Advance(Time.deltaTime);
        }
    }

    /// <summary>The legacy animation component: it keeps its clip; there is no animation data to play.</summary>
    public class Animation : Behaviour
    {
        public AnimationClip clip;
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        public bool Play() => clip != null;
        public bool Play(string animation) => clip != null && clip.name == animation;
        public void Stop() { }
    }
}
