/*
 * Emits one TinySplash per frame near position plus spawnOffset, after registering its type with
 * FPStage in Start.
 */
using System;
using UnityEngine;

public partial class WaterFountainBase : FPBaseObject
{
    //This is the object's unique ID for FPStage to find.
    public static int classID = 0;
    [Header("Fountain Settings")]
    public Vector2 spawnOffset;
    
    // ***********************************************
    // Initialization
    // ***********************************************
    void Start()
    {
        base.Start();
        //Register the object to FPStage
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
        objectID = classID;
    }
    
    void Update()
    {
        float xVel = UnityEngine.Random.Range(-10f, 10f);
        float yVel = UnityEngine.Random.Range(0f, 10f);
        // xVel ranges from -10 to 10 and yVel from 0 to 10, so splashes appear above and to either
        // side of the spawn point; e.g. xVel 4 and yVel 6 place one 4 right and 6 up, moving at
        // (2, 4).
        TinySplash tinyObj = (TinySplash)FPStage.CreateStageObject(TinySplash.classID, position.x + spawnOffset.x + xVel, position.y + spawnOffset.y + yVel);
        tinyObj.parentObject = null;
        tinyObj.velocity.x = xVel * 0.5f;
        tinyObj.velocity.y = (yVel * 0.5f) + 1;
        tinyObj.xOffset = xVel;
        tinyObj.yOffset = yVel;
    }
}
