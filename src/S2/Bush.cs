/*
 * Sways a bush when a player runs through it fast: the hit starts a sine sway, plays a sound and
 * throws five leaves, and no new hit is detected until the sway has died down.
 */
using UnityEngine;

public class Bush : FPBaseObject {

	public static int classID; // Used to identify this object type.

	public FPHitBox hbTouch;
	public Sprite leafSprite;
	public AudioClip sfxBush;

	private float angleStart;
	private float angleStep;
	private float angleIntensity;

	void Start () 
	{
		angleStart = angle;

		base.Start ();
		classID = FPStage.RegisterObjectType (gameObject, this.GetType ().Name);
		base.objectID = classID;
	}
	
	void Update()
    {
        // Swings around the placed angle with an amplitude of angleIntensity degrees; one period
        // takes 36 time units, since angleStep grows by 10 per unit.
        angle = angleStart + Mathf.Sin(Mathf.Deg2Rad * angleStep) * -angleIntensity;
        if (angleIntensity <= 0)
        {
            FPBaseObject otherObj = null;
            while (FPStage.ForEach(FPPlayer.classID, ref otherObj))
            {
                FPPlayer player = (FPPlayer)otherObj;
                if (FPCollision.CheckOOBB(this, hbTouch, otherObj, player.hbTouch))
                {
                    // Either speed above 2 counts; the larger of the two sets the sway, capped at
                    // 20 degrees.
                    if (Mathf.Abs(player.velocity.x) > 2 || Mathf.Abs(player.groundVel) > 2)
                    {
                        float speed = Mathf.Max(Mathf.Abs(player.velocity.x), Mathf.Abs(player.groundVel));
                        FPAudio.PlaySfx(sfxBush);
                        angleIntensity = Mathf.Min(speed, 20);
                        angleStep = 0;
                        for (int i = 0; i < 5; i++)
                        {
                            // Leaves start on an arc of radius 12, lifted 48, at 30, 60, 90, 120
                            // and 150 degrees, and fly outward along those angles.
                            FallingLeaf leaf = (FallingLeaf)FPStage.CreateStageObject(FallingLeaf.classID, position.x + Mathf.Cos(Mathf.Deg2Rad * ((i * 30) + 30)) * 12, position.y + Mathf.Sin(Mathf.Deg2Rad * ((i * 30) + 30)) * 12 + 48);
                            leaf.leafSprite = leafSprite;
                            leaf.floatingSpeed = new Vector2(Mathf.Cos(Mathf.Deg2Rad * ((i * 30) + 30)) * (2 + (speed * 0.5f)), Mathf.Sin(Mathf.Deg2Rad * ((i * 30) + 30)) * (3 + (speed * 0.25f)));
                            leaf.duration = UnityEngine.Random.Range(50f, 100f);
                        }
                    }
                }
            }
        }
        else
        {
            // A full 20-degree sway fades out in 80 time units.
            angleIntensity = Mathf.Max(angleIntensity - (0.25f * FPStage.deltaTime), 0);
            angleStep += 10 * FPStage.deltaTime;
            if (angleStep >= 360)
            {
                angleStep -= 360;
            }
        }
    }
}
