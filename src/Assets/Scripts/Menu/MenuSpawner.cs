/*
 * Spawns the menu prefab chosen by FPSaveManager.menuToLoad, plays its paired music if one is set,
 * and fades in from black for any index above zero.
 */
using UnityEngine;

public class MenuSpawner : MonoBehaviour {

	public GameObject[] menuList;
	public AudioClip[] menuMusicList;

	void OnDrawGizmos () {
		Gizmos.color = new Color(0f, 0f, 0f);
		Gizmos.DrawCube(transform.position, new Vector3(48, 48, 1f));
	}
	
	void Start () {
		// Both arrays are read at the same index, so each needs an entry at menuToLoad.
		Instantiate(menuList[FPSaveManager.menuToLoad], new Vector3(0,0,0), new Quaternion());

		if(menuMusicList[FPSaveManager.menuToLoad] != null) {
			FPAudio.PlayMusic(menuMusicList[FPSaveManager.menuToLoad]);
		}

		if(FPSaveManager.menuToLoad > 0) {
			FPScreenTransition fader = GameObject.Find("Screen Transition").GetComponent<FPScreenTransition>() as FPScreenTransition;
			fader.transitionType = FPTransitionTypes.FADE_IN;
			fader.transitionSpeed = 0.05f;
			fader.SetTransitionColor(0f, 0f, 0f);
			fader.BeginTransition();
		}
	}
}
