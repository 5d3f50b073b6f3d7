/*
 * Emits sparkles around an ice block while it is inside the camera bounds widened by
 * activationRange (160 sideways, 320 vertically by default). The timer only advances outside of
 * pause. Each time it passes 15 it resets and spawns a Sparkle within 32 units of the block on
 * each axis.
 */
using UnityEngine;

public class IceBlock : MonoBehaviour
{
	float sparkleTimer;
	[Header("Object Activation Settings")]
	public Vector2 activationRange = new Vector2(160, 320);
	bool smallSparkle;
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		float left = FPCamera.stageCamera.left;
		float right = FPCamera.stageCamera.right;
		float top = FPCamera.stageCamera.top;
		float bottom = FPCamera.stageCamera.bottom;
		
		// Only do these actions if the object is within the boundaries
		if(transform.position.x >= left -activationRange.x)
		{
			if(transform.position.x <= right +activationRange.x)
			{
				if(transform.position.y <= top +activationRange.y)
				{
					if(transform.position.y >= bottom -activationRange.y)
					{
						if(FPStage.state != FPStageState.STATE_PAUSED)
						{
							sparkleTimer += FPStage.deltaTime;
						}
						if(sparkleTimer > 15)
						{
							sparkleTimer = 0;
							FPBaseObject obj = FPStage.CreateStageObject(Sparkle.classID, transform.position.x + Random.Range(-32.0f,32.0f), 
							                             	transform.position.y + Random.Range(-32.0f,32.0f));
							Sparkle sparkle = (Sparkle)obj;
							sparkle.spriteRenderer.sprite = null;
							// smallSparkle starts false, so the first sparkle keeps its default
							// animation, the second plays SparkleSmall, and so on alternately.
							if(smallSparkle)
							{
								sparkle.animator.Play ("SparkleSmall");
								smallSparkle = false;
							}
							else
							{
								smallSparkle = true;
							}
						}
					}
				}
			}
		}
	}
}
