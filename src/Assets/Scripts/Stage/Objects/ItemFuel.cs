/*
 * Fuel pickup that registers its object type on start and runs whichever state delegate is current
 * each frame. While idle, it tests every player's touch box against its own 32 by 32 box. A touch
 * from a player who is not knocked out plays the collect sound, gives Carol a bike, and switches
 * the item to the collected state. On the next frame that state spawns a white burst and removes
 * the item. The public released state makes it fall under gravity until it lands, then returns it
 * to idle.
 */
using UnityEngine;

public class ItemFuel : FPBaseObject
{
    [Header ("Sfx Settings")]
    public AudioClip sfxCollect;

	// ===============================
    
    public static int classID;

    public FPObjectState  state;

    private    Vector2           start;
    private    FPHitBox           hbItem;

	// ===============================

    void Start ()
    {
        state           = State_Idle;

        // Each edge sits 16 units from the position, giving a 32 by 32 box centred on the item.
        hbItem.left     = -16;
        hbItem.top      =  16;
        hbItem.right    =  16;
        hbItem.bottom   = -16;
        hbItem.enabled  =  true;

        base.Start ();

        classID = FPStage.RegisterObjectType (gameObject, GetType ().Name, 0);
        objectID = classID;
    }

    public override void ObjectCreated ()
    {
        activationMode = FPActivationMode.ALWAYS_ACTIVE;
    }

	// ===============================

    private void Update ()
    {
        if (state != null)
        {
            state ();
        }
    }

	// ====================

    private void State_Idle ()
    {
        CollisionCheck ();
    }

    public void State_Released ()
    {
        velocity.y -= 0.5f * FPStage.deltaTime;

        position.x += velocity.x * FPStage.deltaTime;
        position.y += velocity.y * FPStage.deltaTime;

        // Landing is detected with a terrain circle of radius 12.
        if (FPCollision.CheckTerrainCircle (this, 12))
        {
            state = State_Idle;
        }
    }

    private void State_Collected ()
    {
        FPStage.CreateStageObject (WhiteBurst.classID, position.x, position.y);
        FPStage.DestroyStageObject (this);
    }

    private void CollisionCheck ()
    {
        FPBaseObject current = null;

        while (FPStage.ForEach (FPPlayer.classID, ref current))
        {
            FPPlayer player = (FPPlayer)current;

            // Once one player collects the item, the state is no longer idle, so the remaining
            // players in the loop are skipped.
            if (state == State_Idle)
            {
                if (FPCollision.CheckOOBB (this, hbItem, current, player.hbTouch) &&
                    player.state != player.State_KO)
                {
                    if (player.characterID == FPCharacterID.CAROL)
                    {
                        player.Action_Carol_AddBike ();
                    }

                    FPAudio.PlaySfx (sfxCollect);
                    state    = State_Collected;
                }
            }
        }
    }
}
