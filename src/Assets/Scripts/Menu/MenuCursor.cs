/*
 * Loops an idle cursor animation; once an option is selected it plays a select animation that
 * starts fast and slows as timer counts down, then returns to idle.
 */
using UnityEngine;

public class MenuCursor : MonoBehaviour {

	[HideInInspector]
	public bool optionSelected;

	private Animator animator;

	[HideInInspector]
	public float timer;

	private void Start () {
	    animator = GetComponent<Animator>();
	    animator.Play("Cursor", -1, 0f);
	}
	
	private void Update () {
		if(optionSelected && timer <= 0) {
			timer = 30f;
			animator.Play("Cursor_Select", -1, 0f);
		}
		else if(timer > 0) {
			// At timer 30 the speed is 0.25 + 30 * 0.04 = 1.45, easing toward 0.25.
			animator.speed = 0.25f + timer * 0.04f;
			timer -= FPMenu.deltaTime;

			if(timer <= 0) {
				optionSelected = false;
				animator.Play("Cursor", -1, 0f);
				animator.speed = 1f;
			}
		}
	}

	public void Refresh (float t) {
		this.optionSelected = true;
		this.timer = t;
		animator.Play("Cursor_Select", -1, 0f);
	}
}
