using UnityEngine;

public class FPAudio : MonoBehaviour
{
	#region Sound ID index

	// BGM (Music)
	public const int BGM_STAGE = 0;
	public const int BGM_MINI_BOSS = 1;
	public const int BGM_BOSS = 2;
	public const int BGM_OTHER = 9; // Menu music, credits, etc

	// BGM Jingle (Music fanfare for invincibility or level complete, etc)
	public const int JINGLE_INVINCIBILITY = 0;
	public const int JINGLE_STAGE_COMPLETE = 1;
	public const int JINGLE_GAME_OVER = 2;
	public const int JINGLE_1UP = 3;

	// SFX
	public const int SFX_PAUSE = 0;
	public const int SFX_MOVE = 1;
	public const int SFX_SELECT = 2;
	public const int SFX_NEXT = 3;
	public const int SFX_HIT_LIGHT = 4; // Different attack power levels 
	public const int SFX_HIT_MEDIUM = 5;
	public const int SFX_HIT_HEAVY = 6;
	public const int SFX_HIT_DEEP = 7;
	public const int SFX_TIMELIMIT = 8;
	public const int SFX_GLASSBREAK = 9;
	public const int SFX_ITEMGET = 10;
	public const int SFX_SLIDER = 11;
	public const int SFX_1UP = 12;
	public const int SFX_TALLY = 13;
	#endregion

	// Audio channels ID
	private const int CHANNEL_MUSIC = 0; // Background BGM music
	private const int CHANNEL_MENU = 1; // Menu sfx
	private const int CHANNEL_SFX = 2; // Gameplay SFXs
	private const int CHANNEL_SFX_STATIC = 3; // Gameplay static Voices (Player voices) SFXs

	private const int CHANNEL_JINGLE = 4; // Jingles

	[Header("Stage BGM Tracks")]
	public AudioClip bgmStage; // Background tracks
	public AudioClip bgmMiniBoss;
	public AudioClip bgmBoss;
	private AudioClip bgmOther;

	[Header("Stage BGM Jingles")]
	public AudioClip jingleInvincibility;
	public AudioClip jingleStageComplete;
	public AudioClip jingleGameOver;
	public AudioClip jingle1up; // Extra life

	[HideInInspector]
	public static int currentBgm;

	[HideInInspector]
	public static int currentJingle = 0;

	public static class MenuSfx
	{
		public const int MENU_CONFIRM_1 = SFX_PAUSE;
	}

	// Jingle ids: CLEAR is the stage-complete jingle; SPEEDGATE has no clip of its own.
	public enum AUD_JINGLE
	{
		CLEAR = JINGLE_STAGE_COMPLETE,
		SPEEDGATE = 4
	}

	[Header("SFX List")]
	public AudioClip[] sfxList; // Loaded SFXs sample to be played


	private static FPAudio audioRef;
	private AudioSource[] audioChannel;

	private static float fadeSpeed = 0.01f;
	private static bool isJinglePlaying;

	// Music fade level
	private static float musicFadeLevel;
	private static bool musicFading = false;

	// Class initializer
	void Start()
	{
		// Setup the reference
		audioRef = this;

		// Create the channels
		audioChannel = new AudioSource[5];

		for(int i = 0; i < 5; ++i)
		{
			// Create new game object
			GameObject goAudioSource = new GameObject("StageAudioSource");
			// Set the parent of the objects to this object
			goAudioSource.transform.parent = gameObject.transform;

			// Add the audio source
			audioChannel[i] = goAudioSource.AddComponent<AudioSource>();
		}

		// Play the background music
		audioRef.audioChannel[CHANNEL_MUSIC].clip = bgmStage;
		audioRef.audioChannel[CHANNEL_MUSIC].loop = true;
		audioRef.audioChannel[CHANNEL_MUSIC].Play();
	}
			
	// Play a sound effect
	public static void PlaySfx(int sfxID)
	{
		// Check to see if the sample exists
		if(sfxID >= audioRef.sfxList.Length || sfxID < 0)
			return;

		// Safety check
		if (audioRef == null) return;

		// Play the sample
		audioRef.audioChannel[CHANNEL_SFX].PlayOneShot(audioRef.sfxList[sfxID]);
	}

	// Play an audioclip
	public static void PlaySfx(AudioClip sfxClip)
	{
		if (sfxClip == null) return;

		// Safety check
		if (audioRef == null) return;

		// Play the sample
		audioRef.audioChannel[CHANNEL_SFX].PlayOneShot(sfxClip);
	}

	// Play a static sound effect (only one in the time)
	// mainly used for player voices
	public static void PlayStaticSfx(int sfxID)
	{
		// Check to see if the sample exists
		if(sfxID >= audioRef.sfxList.Length || sfxID < 0)
			return;

		// Safety check
		if (audioRef == null) return;

		// Play the sample
		audioRef.audioChannel[CHANNEL_SFX_STATIC].Stop();
		audioRef.audioChannel[CHANNEL_SFX_STATIC].clip = audioRef.sfxList[sfxID];
		audioRef.audioChannel[CHANNEL_SFX_STATIC].Play();
	}

	// Play an audioclip
	public static void PlayStaticSfx(AudioClip sfxClip)
	{
		if (sfxClip == null) return;

		// Safety check
		if (audioRef == null) return;

		// Play the sample
		audioRef.audioChannel[CHANNEL_SFX_STATIC].Stop();
		audioRef.audioChannel[CHANNEL_SFX_STATIC].clip = sfxClip;
		audioRef.audioChannel[CHANNEL_SFX_STATIC].Play();
	}

	// Play a menu sfx
	public static void PlayMenuSfx(int sfxID)
	{
		// Check to see if the sample exists
		if(sfxID >= audioRef.sfxList.Length || sfxID < 0)
			return;

		// Safety check
		if (audioRef == null) return;

		// Play the sample
		audioRef.audioChannel[CHANNEL_MENU].PlayOneShot(audioRef.sfxList[sfxID]);
	}

	// Play menu sfx with audioclip
	public static void PlayMenuSfx(AudioClip sfxClip)
	{
		if (sfxClip == null) return;

		// Safety check
		if (audioRef == null) return;

		// Play the sample
		audioRef.audioChannel[CHANNEL_MENU].PlayOneShot(sfxClip);
	}

	// Pause the music
	public static void PauseMusic()
	{
		audioRef.audioChannel[CHANNEL_MUSIC].Pause();
	}

	// Resume the music
	public static void ResumeMusic()
	{
		audioRef.audioChannel[CHANNEL_MUSIC].UnPause();
	}

	// Pause gameplay sound
	public static void PauseSfx()
	{
		audioRef.audioChannel[CHANNEL_SFX].Pause();

		// Pause animation sounds of all the players in the stage
		FPBaseObject testObj = null;
		while(FPStage.ForEach(FPPlayer.classID, ref testObj))
		{
			FPPlayer testPlayer = (FPPlayer)testObj;
			for(int i = 0; i < testPlayer.audioChannel.Length; ++i)
				testPlayer.audioChannel[i].Pause();
		}
	}
		
	// Resume the gameplay sound
	public static void ResumeSfx()
	{
		audioRef.audioChannel[CHANNEL_SFX].UnPause();

		// Resume animation sounds of all the players in the stage
		FPBaseObject testObj = null;
		while(FPStage.ForEach(FPPlayer.classID, ref testObj))
		{
			FPPlayer testPlayer = (FPPlayer)testObj;
			for(int i = 0; i < testPlayer.audioChannel.Length; ++i)
				testPlayer.audioChannel[i].UnPause();
		}
	}

	// Stop the sfx
	public static void StopSfx()
	{
		audioRef.audioChannel[CHANNEL_SFX].Stop();
	}

	// Stop the sfx
	public static void StopSfx(AudioClip sfxClip)
	{
	}

	// Play next sound
	public static void PlayMusic(AudioClip bgmMusic)
	{
		// Play the sample
		audioRef.audioChannel[CHANNEL_MUSIC].clip = bgmMusic;
		audioRef.audioChannel[CHANNEL_MUSIC].loop = true;
		audioRef.audioChannel[CHANNEL_MUSIC].Play();

		// Reset fade
		musicFading = false;
		musicFadeLevel = 0f;
	}

	/*
		0 -> Stage BGM
		1 -> Mini Boss BGM
		2 -> Boss BGM

	 	Usage: FPAudio.PlayMusic(FPAudio.BGM_STAGE);
	 */
	public static void PlayMusic(int bgmID)
	{

		AudioClip temp = null;
		switch(bgmID)
		{
		case FPAudio.BGM_STAGE: // Stage BGM
			temp = audioRef.bgmStage;
			break;
		case FPAudio.BGM_MINI_BOSS:
			temp = audioRef.bgmMiniBoss;
			break;
		case FPAudio.BGM_BOSS:
			temp = audioRef.bgmBoss;
			break;
		}

		// Play the sample
		audioRef.audioChannel[CHANNEL_MUSIC].clip = temp;
		audioRef.audioChannel[CHANNEL_MUSIC].loop = true;
		audioRef.audioChannel[CHANNEL_MUSIC].Play();

		// Reset fade
		musicFading = false;
		musicFadeLevel= 0f;
	}

	// Stop current BGM
	public static void StopMusic()
	{
		// Stop the music
		audioRef.audioChannel[CHANNEL_MUSIC].Stop();

		// Reset fade
		musicFading = false;
		musicFadeLevel = 0f;
	}

	// Fade away the BGM
	public static void FadeMusic()
	{
		// Start fade
		musicFading = true;
		fadeSpeed = 0.01f;
	}

	// Fade away the BGM
	public static void FadeMusic(float speed)
	{
		// Start fade
		musicFading = true;
		fadeSpeed = speed;
	}

	// Play jingle
	public static void PlayJingle(AudioClip bgmMusic)
	{
		// Pause music
		PauseMusic();

		// Play the sample
		audioRef.audioChannel[CHANNEL_JINGLE].clip = bgmMusic;
		audioRef.audioChannel[CHANNEL_JINGLE].PlayOneShot(bgmMusic);
		isJinglePlaying = true;
	}

	/*
		0 -> Star Invincible Jingle
		1 -> Stage Complete Jingle
		2 -> Player Game Over Jingle
		3 -> Player 1Up Jingle

	 	Usage: FPAudio.PlayJingle(FPAudio.JINGLE_INVINCIBILITY);
	 */
	public static void PlayJingle(int bgmID)
	{
		AudioClip temp = null;
		switch(bgmID)
		{
		case FPAudio.JINGLE_INVINCIBILITY:
			temp = audioRef.jingleInvincibility;
			break;
		case FPAudio.JINGLE_STAGE_COMPLETE:
			temp = audioRef.jingleStageComplete;
			break;
		case FPAudio.JINGLE_GAME_OVER:
			temp = audioRef.jingleGameOver;
			break;
		case FPAudio.JINGLE_1UP:
			temp = audioRef.jingle1up;
			break;
		}

		// Pause music
		PauseMusic();

		// Play the sample
		audioRef.audioChannel[CHANNEL_JINGLE].clip = temp;
		audioRef.audioChannel[CHANNEL_JINGLE].PlayOneShot(temp);
		isJinglePlaying = true;
	}

	// Stop the jingle
	public static void StopJingle()
	{
		audioRef.audioChannel[CHANNEL_JINGLE].Stop();
		isJinglePlaying = false;
		ResumeMusic();
	}

	// Pause the jingle
	public static void PauseJingle()
	{
		audioRef.audioChannel[CHANNEL_JINGLE].Pause();
	}

	// Resume jingle
	public static void ResumeJingle()
	{
		audioRef.audioChannel[CHANNEL_JINGLE].UnPause();
	}



	void Update()
	{
		// Set update volume
		audioRef.audioChannel[CHANNEL_MUSIC].volume = FPSaveManager.volumeMusic * (1f - musicFadeLevel);
		audioRef.audioChannel[CHANNEL_JINGLE].volume = FPSaveManager.volumeMusic;
		audioRef.audioChannel[CHANNEL_MENU].volume = FPSaveManager.volumeSfx;
		audioRef.audioChannel[CHANNEL_SFX].volume = FPSaveManager.volumeSfx;
		audioRef.audioChannel[CHANNEL_SFX_STATIC].volume = FPSaveManager.volumeSfx;

		// Update timer
		if(musicFading && musicFadeLevel < 1f)
		{
			musicFadeLevel = Mathf.Min(musicFadeLevel + (fadeSpeed * FPStage.deltaTime), 1f);

			// Fading is done, stop the sound
			if(musicFadeLevel >= 1f)
				StopMusic();
		}
		else if(musicFadeLevel > 0f)
		{
			musicFadeLevel = Mathf.Max(musicFadeLevel - (0.01f * FPStage.deltaTime), 0f);
		}

		// Resume the music on jingle complete
		if(FPStage.state != FPStageState.STATE_PAUSED && isJinglePlaying
			 								   && !audioRef.audioChannel[CHANNEL_JINGLE].isPlaying)
		{
			// Resume bgm
			isJinglePlaying = false;
			currentJingle = 0;
			ResumeMusic ();
		}
	}
}
