// Stand-in for UnityEngine's AudioSource (Unity is not here): no sound is made; it keeps the play state the scripts
// read back. A clip plays for clip.length / pitch seconds of unscaled time (for ever when looping). As in Unity, a
// one-shot counts as playing (isPlaying) until it ends, and Pause, UnPause and Stop act on one-shots too.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool loop, playOnAwake = true;
		// Name of the last clip given to PlayOneShot (for the host and tests).
		public string lastOneShot;

		bool playing, paused;
		float startTime;   // Time.unscaledTime at which position 0 of the clip would have played
		float pausedAt;    // playback position (seconds of unscaled time) kept by Pause
		float shotStart, shotLength, shotPausedAt;   // the one-shot that ends last: its start and length

		float Rate => pitch > 0f ? pitch : 1f;
		float Duration => clip == null ? 0f : clip.length / Rate;

		public bool isPlaying
		{
			get
			{
				if (paused) return false;
				if (playing && !loop && Animator.OnFrames((double)Time.unscaledTime - startTime, 1f) >= Duration) playing = false;
				return playing || ShotLeft() > 0f;
			}
		}

		public void Play()
		{
			if (clip == null) { playing = false; return; }
			playing = true; paused = false; startTime = Time.unscaledTime;
		}

		public void PlayOneShot(AudioClip oneShot)
		{
			if (oneShot == null) return;
			lastOneShot = oneShot.name;
			float length = oneShot.length / Rate;
			if (!paused && length > ShotLeft()) { shotStart = Time.unscaledTime; shotLength = length; }
		}

		// Seconds left of the one-shots (unscaled time).
		float ShotLeft() => (float)(shotLength - Animator.OnFrames((double)Time.unscaledTime - shotStart, 1f));

		public void Stop() { playing = false; paused = false; shotLength = 0f; }

		public void Pause()
		{
			if (!isPlaying) return;
			paused = true; pausedAt = Time.unscaledTime - startTime; shotPausedAt = Time.unscaledTime - shotStart;
		}

		public void UnPause()
		{
			if (!paused) return;
			paused = false; startTime = Time.unscaledTime - pausedAt; shotStart = Time.unscaledTime - shotPausedAt;
		}
	}
}
