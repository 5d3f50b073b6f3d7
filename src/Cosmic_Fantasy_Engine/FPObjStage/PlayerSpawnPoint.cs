/*
 * Creates the player character at this point when the stage starts, taking the character and
 * powerups from the debug fields or the save data, and plays that character's music.
 */
using UnityEngine;

public class PlayerSpawnPoint : MonoBehaviour
{
    [Header("Spawn Point Settings")]
    public string playerName;
    public AudioClip[] characterMusic;
    [Header ("Character Debugging")]
    public bool enableDebug = false;
    public FPCharacterID character;
    public FPPowerup[] powerups;

    private FPPlayer player;


    void OnDrawGizmos()
    {
        Gizmos.color = new Color(0, 0, 0);
        // Draws a black 48 by 64 box in the editor to mark the spawn spot.
        Gizmos.DrawCube(transform.position, new Vector3(48, 64, 1));
    }

    void Start()
    {
        if (enableDebug)
        {
            // The character value indexes both the prefab list and characterMusic, so
            // characterMusic needs an entry at that index.
            player = (FPPlayer)Instantiate(FPStage.player[(int)character]);
            player.powerups = powerups;

            //play theme for character in debug
            if (characterMusic[(int)character] != null)
                FPAudio.PlayMusic(characterMusic[(int)character]);
        }
        else
        {
            player = (FPPlayer)Instantiate(FPStage.player[(int)FPSaveManager.character]);
            player.powerups = FPSaveManager.powerups;

            //character bgms
            if (characterMusic[(int)FPSaveManager.character] != null)
                FPAudio.PlayMusic(characterMusic[(int)FPSaveManager.character]);
        }

        player.name = playerName;
        player.transform.position = transform.position;

        // Called last, once the player has been named and placed.
        FPSaveManager.StageStart(player);
    }

    void Update ()
	{
	
	}
}
