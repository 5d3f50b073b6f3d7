/*
 * Converts Unity axis and button input into the shared static menuInput each frame, turning held
 * directions into repeating one-frame pulses. Start registers this instance as currentMenu, resets
 * the timing values and allocates the four repeat timers, which UpdateMenuInput needs before it
 * indexes them.
 */
using UnityEngine;

public class FPMenu : MonoBehaviour
{
   public static FPMenu currentMenu;
   public static FPMenuInput menuInput;
   public static float deltaTime = 1;
   /// <summary>
   /// One sixtieth of a second.
   /// </summary>
   public static float frameTime = 0.016666668f;
   
   void OnDrawGizmos()
   {
      Gizmos.color = new Color(0, 0, 0);
      // Draws a black 48 by 48 square so the object is visible in the editor.
      Gizmos.DrawCube(transform.position, new Vector3(48, 48, 1));
   }

   // Use this for initialization
   void Start ()
   {
      currentMenu = this;
      deltaTime = 1;
      frameTime = 0.016666668f;
       // Timer slots are left, right, up, down, in that order.
       menuInput.autoTimer = new float[4];
   }

   void UpdateMenuInput()
   {
       float h = Input.GetAxisRaw("Horizontal");
       // Held left fires on the first frame (timer 0), stays false while the timer counts 1 to 15,
       // then wraps at 16 so it fires again on frame 17, 33 and so on.
       if(h < -0.5f)
       {
           if(menuInput.autoTimer[0] == 0)
               menuInput.left = true;
           else
               menuInput.left = false;

           menuInput.autoTimer[0] += 1;
           if(menuInput.autoTimer[0] >= 16)
               menuInput.autoTimer[0] = 0;
       }
        else
       {
           menuInput.left = false;
           // Releasing resets the timer so the next press fires at once.
           menuInput.autoTimer[0] = 0;
       }

       if(h > 0.5f)
       {
           if(menuInput.autoTimer[1] == 0)
               menuInput.right = true;
           else
               menuInput.right = false;

           menuInput.autoTimer[1] += 1;
           if(menuInput.autoTimer[1] >= 16)
               menuInput.autoTimer[1] = 0;
       }
       else
       {
           menuInput.right = false;
           menuInput.autoTimer[1] = 0;
       }

       float v = Input.GetAxisRaw("Vertical");
       if(v > 0.5f)
       {
           if(menuInput.autoTimer[2] == 0)
               menuInput.up = true;
           else
               menuInput.up = false;

           menuInput.autoTimer[2] += 1;
           if(menuInput.autoTimer[2] >= 16)
               menuInput.autoTimer[2] = 0;
       }
        else
       {
           menuInput.up = false;
           menuInput.autoTimer[2] = 0;
       }

       if(v < -0.5f)
       {
           if(menuInput.autoTimer[3] == 0)
               menuInput.down = true;
           else
               menuInput.down = false;

           menuInput.autoTimer[3] += 1;
           if(menuInput.autoTimer[3] >= 16)
               menuInput.autoTimer[3] = 0;
       }
       else
       {
           menuInput.down = false;
           menuInput.autoTimer[3] = 0;
       }

       // GetButtonDown is true only on the press frame, so confirm and cancel never auto-repeat.
       menuInput.confirm = Input.GetButtonDown("Confirm") || Input.GetButtonDown("Jump");
       menuInput.cancel = Input.GetButtonDown("Cancel") || Input.GetButtonDown("Attack 1");
   }
   
   // Update is called once per frame
   void Update()
   {
      UpdateMenuInput();
    }
}
