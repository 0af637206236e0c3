// Stand-in for the Unity engine: the Animation, Animator, AudioSource and CharacterController
// components the blocks drive. Not Unity itself: nothing is rendered or heard; each keeps the
// state the blocks set so that it can be read back.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Clamp = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8
    }

    public enum AnimationBlendMode
    {
        Blend = 0,
        Additive = 1
    }

    public class AnimationClip : Object
    {
        public float length;
    }

    public class AnimationState
    {
        internal float targetWeight;
        internal float fadeSpeed;

        /// <summary>Stand-in only: what AddMixingTransform added and RemoveMixingTransform left.</summary>
        public readonly List<Transform> mixingTransforms = new List<Transform>();

        public string name { get; set; }
        public bool enabled { get; set; }
        public float time { get; set; }
        public float length { get; internal set; }
        public float speed { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public AnimationBlendMode blendMode { get; set; }
        public int layer { get; set; }
        public float weight { get; set; }

        public void AddMixingTransform(Transform mix) { mixingTransforms.Add(mix); }

        public void RemoveMixingTransform(Transform mix)
        {
            if (!mixingTransforms.Remove(mix)) Debug.LogError("The mixing transform was not added: " + mix.name);
        }
    }

    /// <summary>Plays clips by name: a playing clip's time moves by speed, and a blend moves its weight.</summary>
    public class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> states = new List<AnimationState>();

        public AnimationState this[string name] { get { return states.Find(s => s.name == name); } }

        public IEnumerator GetEnumerator() { return states.GetEnumerator(); }

        public void AddClip(AnimationClip clip, string newName)
        {
            states.Add(new AnimationState { name = newName, length = clip.length });
        }

        public bool IsPlaying(string name)
        {
            AnimationState state = this[name];
            return state != null && state.enabled;
        }

        public void Stop()
        {
            foreach (AnimationState state in states) Stop(state.name);
        }

        public void Stop(string name)
        {
            AnimationState state = this[name];
            state.enabled = false;
            state.time = 0f;
            state.weight = state.targetWeight = 0f;
        }

        public void Blend(string animation, float targetWeight, float fadeLength)
        {
            AnimationState state = this[animation];
            state.enabled = true;
            state.targetWeight = targetWeight;
            state.fadeSpeed = fadeLength > 0f ? Math.Abs(targetWeight - state.weight) / fadeLength : float.PositiveInfinity;
        }

        void Update()
        {
            foreach (AnimationState state in states)
            {
                if (!state.enabled) continue;
                // Time only grows here: length and wrapMode are never used, so a clip never loops,
                // clamps or stops by itself, while Unity stops a Once clip at its end.
                state.time += state.speed * Time.deltaTime;
                float step = state.fadeSpeed * Time.deltaTime;
                float gap = state.targetWeight - state.weight;
                state.weight = Math.Abs(gap) <= step ? state.targetWeight : state.weight + Math.Sign(gap) * step;
            }
        }
    }

    public struct AnimatorStateInfo
    {
        internal int stateHash;

        public bool IsName(string name) { return Animator.StringToHash(name) == stateHash; }
    }

    /// <summary>Parameters by name or hash, and the state each layer was last sent to.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        readonly Dictionary<int, int> layerStates = new Dictionary<int, int>();

        public float speed { get; set; } = 1f;

        public static int StringToHash(string name)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char c in name) hash = (hash ^ c) * 16777619;
                return hash;
            }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            int state;
            layerStates.TryGetValue(layerIndex, out state);
            return new AnimatorStateInfo { stateHash = state };
        }

        public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); }

        /// <summary>
        /// The state is switched at once and normalizedTime is ignored; a layer of -1 goes to layer
        /// 0, while Unity takes -1 as the first layer that has the state.
        /// </summary>
        public void Play(int stateNameHash, int layer, float normalizedTime) { layerStates[Math.Max(layer, 0)] = stateNameHash; }

        public void CrossFade(string stateName, float transitionDuration, int layer, float normalizedTime)
        {
            CrossFade(StringToHash(stateName), transitionDuration, layer, normalizedTime);
        }

        public void CrossFade(int stateNameHash, float transitionDuration, int layer, float normalizedTime)
        {
            // transitionDuration is ignored, so the switch is instant, with none of Unity's blend
            // from the current state.
            Play(stateNameHash, layer, normalizedTime);
        }

        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { return Get<bool>(id); }
        public void SetBool(string name, bool value) { parameters[StringToHash(name)] = value; }
        public void SetBool(int id, bool value) { parameters[id] = value; }

        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public float GetFloat(int id) { return Get<float>(id); }
        public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(StringToHash(name), value, dampTime, deltaTime); }

        /// <summary>Moves the parameter one frame's share of the way: deltaTime over dampTime.</summary>
        public void SetFloat(int id, float value, float dampTime, float deltaTime)
        {
            float current = GetFloat(id);
            parameters[id] = dampTime > 0f ? current + (value - current) * Math.Min(1f, deltaTime / dampTime) : value;
        }

        public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
        public int GetInteger(int id) { return Get<int>(id); }
        public void SetInteger(string name, int value) { parameters[StringToHash(name)] = value; }
        public void SetInteger(int id, int value) { parameters[id] = value; }

        /// <summary>A trigger is a bool parameter that stays set until a transition uses it.</summary>
        public void SetTrigger(string name) { SetBool(name, true); }
        /// <summary>
        /// Nothing in this stub uses a trigger, so it stays true until SetBool clears it, while in
        /// Unity a transition resets it.
        /// </summary>
        public void SetTrigger(int id) { SetBool(id, true); }

        T Get<T>(int id)
        {
            object value;
            // An unknown name or id gives the default value silently, while Unity also logs a
            // warning that the parameter does not exist.
            return parameters.TryGetValue(id, out value) ? (T)value : default(T);
        }
    }

    public class AudioSource : Behaviour
    {
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying turns true with no clip and never goes false, while in Unity it stays false
        /// without a clip and clears when the sound ends.
        /// </summary>
        public void Play() { isPlaying = true; }
    }

    /// <summary>Moves over a flat ground plane at y = 0; there are no other colliders.</summary>
    public class CharacterController : Component
    {
        const float Gravity = -9.81f;
        float fallSpeed;

        public Vector3 velocity { get; private set; }
        public bool isGrounded { get; private set; }

        public void Move(Vector3 motion)
        {
            Vector3 start = transform.position;
            Vector3 end = start + motion;
            isGrounded = end.y <= 0f;
            if (isGrounded) end.y = 0f;
            transform.position = end;
            velocity = Time.deltaTime > 0f ? (end - start) / Time.deltaTime : Vector3.zero;
        }

        /// <summary>Moves by speed for this frame, ignoring speed.y, and falls under gravity.</summary>
        public bool SimpleMove(Vector3 speed)
        {
            fallSpeed = isGrounded ? 0f : fallSpeed + Gravity * Time.deltaTime;
            Move(new Vector3(speed.x, fallSpeed, speed.z) * Time.deltaTime);
            return isGrounded;
        }
    }
}
