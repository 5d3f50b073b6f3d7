// Stand-in for UnityEngine's animation and audio-clip types (Unity is not here): Animator, AnimatorStateInfo,
// RuntimeAnimatorController, Animation, AudioClip. The art is not here, so every state is a placeholder that holds any
// state name and lasts Animator.defaultStateLength seconds; time is worked out lazily from Time.time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object { }

	public class Animation : Component { }

	public class AudioClip : Object
	{
		public float length = 1f;

		// A named placeholder clip (no samples) for the host and tests.
		public static AudioClip Create(string name, float length = 1f) => new AudioClip { name = name, length = length };
	}

	public struct AnimatorStateInfo
	{
		readonly string state;
		public float normalizedTime { get; }
		public int shortNameHash => Animator.StringToHash(state ?? "");
		public int fullPathHash => Animator.StringToHash("Base Layer." + (state ?? ""));
		internal AnimatorStateInfo(string state, float normalizedTime) { this.state = state; this.normalizedTime = normalizedTime; }

		public bool IsName(string name) => state != null && (name == state || name == "Base Layer." + state);
	}

	public class Animator : Behaviour
	{
		// Length in seconds of every placeholder state (at speed 1 a state reaches normalizedTime 1 after this long).
		public static float defaultStateLength = 0.5f;

		public RuntimeAnimatorController runtimeAnimatorController;
		string state = "";
		float baseTime;            // normalized time at anchorTime
		float anchorTime = Time.time;
		float stateSpeed = 1f;
		Dictionary<string, float> floats;

		// The state playing now ("" before any Play).
		public string currentState => state;

		float Now() => (float)(baseTime + OnFrames((double)Time.time - anchorTime, Time.timeScale) * stateSpeed / defaultStateLength);

		// Time.time is a float: put an elapsed time back on the frame grid (frame = unscaledDeltaTime x scale) when it is
		// within 5% of a whole number of frames, so that 30 frames at 1/60 s make exactly 0.5 s.
		internal static double OnFrames(double elapsed, float scale)
		{
			double step = scale / Math.Round(1.0 / Time.unscaledDeltaTime);
			if (step <= 0) return elapsed;
			double frames = elapsed / step, wholeFrames = Math.Round(frames);
			return Math.Abs(frames - wholeFrames) < 0.05 ? wholeFrames * step : elapsed;
		}

		public float speed
		{
			get => stateSpeed;
			set { baseTime = Now(); anchorTime = Time.time; stateSpeed = value; }
		}

		// Play(name) leaves a state that is already playing alone; otherwise it starts the state from 0.
		public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);

		public void Play(string stateName, int layer, float normalizedTime)
		{
			if (float.IsNegativeInfinity(normalizedTime))
			{
				if (stateName == state) return;
				normalizedTime = 0f;
			}
			state = stateName ?? "";
			baseTime = normalizedTime;
			anchorTime = Time.time;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(state, Now());

		// The placeholder controller holds every state.
		public bool HasState(int layerIndex, int stateID) => true;

		public float GetFloat(string name) => floats != null && floats.TryGetValue(name, out float v) ? v : 0f;
		public void SetFloat(string name, float value) { (floats ??= new Dictionary<string, float>())[name] = value; }

		// A stable hash of the name (FNV-1a over its UTF-16 code units).
		public static int StringToHash(string name)
		{
			unchecked
			{
				uint h = 2166136261;
				foreach (char ch in name ?? "") { h ^= ch; h *= 16777619; }
				return (int)h;
			}
		}
	}
}
