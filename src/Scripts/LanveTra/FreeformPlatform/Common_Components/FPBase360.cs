/*
 * Moves an object over terrain at any angle each frame by casting short line segments from
 * fourteen sensor points around its box and clamping the move to the nearest hits.
 * Process360Movement is the entry point. It takes the airborne path (PositionSensorsInAir, then
 * GetCollisionSides, then AirCollision) or the grounded path (GroundCollision, which re-places
 * rotated sensors with PositionSensorsOnGround on each sub-step). The two paths hand over through
 * shared fields: a landing in AirCollision sets onGround and derives groundVel from the air
 * velocity, and GroundCollision clears onGround when no floor sensor hits. Sensor points,
 * destination and the collisionSideX/collisionSideY markers are rebuilt on each call, and Start
 * must have given every sensor its hit buffer first.
 */
using UnityEngine;

/// <summary>
/// Sensor indices have fixed roles: 0-4 along the bottom edge, 5 and 6 on the left and right at
/// wallOffset, 7 and 8 low on the sides, 9 and 10 high on the sides, and 11-13 along the top.
/// Indices 5, 7 and 9 are on the left and 6, 8 and 10 on the right, so the horizontal loops can
/// step by two from 5 or 6.
/// </summary>
public class FPBase360 : FPBaseObject {
    
    /* ================================================================================ */
    /* VARIABLES ------------------------------------------------------------------------ */
    /* ================================================================================ */

    public const int QUADRANT_FLOOR = 0;
    /// <summary>
    /// With QUADRANT_FLOOR, these are the values that the formula in PositionSensorsOnGround gives
    /// for sensorAngle, in 90-degree bands centred on 0, 90, 180 and 270.
    /// </summary>
    public const int QUADRANT_LWALL = 1;
    public const int QUADRANT_ROOF =  2;
    public const int QUADRANT_RWALL = 3;
    /// <summary>
    /// The sensor methods index up to 13 directly, so collisionSensors needs at least this many
    /// entries even if it is resized in the inspector.
    /// </summary>
    public const int SENSOR_COUNT = 14;

    [HeaderAttribute("360 Movement Settings")]
    public bool terrainCollision = true;
    /// <summary>
    /// A one-frame request. It turns the sensors to groundAngle even when groundVel is zero, and it
    /// blocks the standing-still branch when the floor is lost. Process360Movement clears it at the
    /// end of every call.
    /// </summary>
    [HideInInspector] public bool mustRotate;
    [HideInInspector] public bool onGround;
    [HideInInspector] public bool onGroundLastFrame;         // The grounded state at the start of the last frame
    /// <summary>
    /// Signed speed along the surface. Velocity is groundVel times the cosine and sine of
    /// groundAngle, so positive values move along groundAngle.
    /// </summary>
    [HideInInspector] public float groundVel;
    /// <summary>
    /// In degrees, wrapped into [0, 360) after each collision update. 0 is a floor whose normal
    /// points straight up.
    /// </summary>
    [HideInInspector] public float groundAngle;
    /// <summary>
    /// While the object is grounded and at rest, this keeps its old value, so the sensors keep
    /// their orientation.
    /// </summary>
    [HideInInspector] public float sensorAngle;                // Angle used to determine where to position sensors
    /// <summary>
    /// Velocity is rotated by minus this angle to get gravity-relative components, in which
    /// negative y means moving toward the floor sensors.
    /// </summary>
    [HideInInspector] public float gravityAngle;
    /// <summary>
    /// Displacement for the current frame or sub-step. The casts clamp it to the nearest hit before
    /// it is added to position.
    /// </summary>
    [HideInInspector] public Vector2 destination;
    /// <summary>
    /// In this class only PositionSensorsOnGround writes it.
    /// </summary>
    [HideInInspector] public int quadrant;
    [HideInInspector] public Vector2 prevVelocity;
    [HideInInspector] public float prevGroundVel;
    /// <summary>
    /// These three are cleared at the start of each Process360Movement, so they only name contacts
    /// from the current frame.
    /// </summary>
    [HideInInspector] public Collider2D colliderGround;
    [HideInInspector] public Collider2D colliderWall;
    [HideInInspector] public Collider2D colliderRoof;

    public FPSensor[] collisionSensors = new FPSensor[SENSOR_COUNT];
    /// <summary>
    /// Holds the first sensor index to cast from: 5 or 6 for X, 0 or 11 for Y. After a wall contact
    /// X becomes -1, and after a floor or ceiling contact Y becomes -1 or -2.
    /// </summary>
    private int collisionSideX;
    private int collisionSideY;
    /// <summary>
    /// Half extents of the sensor box around position. With halfWidth 10 the outer floor sensors
    /// sit at x = -8 and 8.
    /// </summary>
    public float halfWidth;
    public float halfHeight;
    public float wallOffset;

    /// <summary>
    /// Can be null. Both enable toggles in Process360Movement check for that.
    /// </summary>
    private Collider2D colliderBody;




    /* ================================================================================ */
    /* MONOBEHAVIOUR METHODS ------------------------------------------------------------ */
    /* ================================================================================ */

    protected void Start() {
        base.Start();
        colliderBody = GetComponent<Collider2D>();
        for (int i = 0; i < collisionSensors.Length; i++) {
            // Each sensor gets a one-slot buffer, so LinecastNonAlloc stores at most one hit,
            // which the code always reads as result[0].
            collisionSensors[i].result = new RaycastHit2D[1];
        }
    }




    /* ================================================================================ */
    /* 360 METHODS ---------------------------------------------------------------------- */
    /* ================================================================================ */

    public void Process360Movement() {
        // Entry point for one frame of movement.
        colliderGround = null;
        colliderWall = null;
        colliderRoof = null;
        // The object's own collider is disabled while the sensors cast, so Physics2D queries
        // cannot report it as terrain. It is re-enabled before the method returns.
        if (colliderBody != null) colliderBody.enabled = false;

        // Store previous state
        prevVelocity = velocity;
        // These are saved before any collision step changes them, so callers have a before and
        // after pair for the frame.
        prevGroundVel = groundVel;
        onGroundLastFrame = onGround;

        // Check for terrain collision
        if (terrainCollision) {
            if (onGround) {
                // When grounded, at rest and with no rotation request, sensorAngle keeps its old
                // value instead of snapping to groundAngle.
                if (groundVel != 0 || mustRotate) { 
                    sensorAngle = groundAngle;
                }
                GroundCollision();
            }else{
                // The air sensors ignore sensorAngle. Keeping it equal to groundAngle means a
                // first grounded frame with zero groundVel starts from the current angle.
                sensorAngle = groundAngle;
                AirCollision();
            }
        }else{
            if (onGround) {
                // Even without collision, grounded motion follows the slope: groundVel 10 at
                // groundAngle 90 gives a velocity of about (0, 10).
                velocity.x = groundVel * Mathf.Cos(groundAngle * Mathf.Deg2Rad);
                velocity.y = groundVel * Mathf.Sin(groundAngle * Mathf.Deg2Rad);
            }
            position.x += velocity.x * FPStage.deltaTime;
            position.y += velocity.y * FPStage.deltaTime;
        }

        if (colliderBody != null) colliderBody.enabled = true;
        mustRotate = false;
    }

    /// <summary>
    /// Places all fourteen sensor starts in world space with no rotation, because the airborne
    /// casts are axis-aligned. Only start is set here; AirCollision builds each end from start and
    /// destination. With halfWidth 10, sensors 0-4 sit at x = -8, 0, 8, -5 and 5 from the centre.
    /// </summary>
    private void PositionSensorsInAir() {
        collisionSensors[0].start.x = -halfWidth + 2;
        collisionSensors[1].start.x = 0;
        collisionSensors[2].start.x = (halfWidth) - 2;
        collisionSensors[3].start.x = (halfWidth) * -0.5f;
        collisionSensors[4].start.x = (halfWidth) * 0.5f;

        collisionSensors[0].start.y = -halfHeight;
        collisionSensors[1].start.y = -halfHeight;
        collisionSensors[2].start.y = -halfHeight;
        collisionSensors[3].start.y = -halfHeight;
        collisionSensors[4].start.y = -halfHeight;

        collisionSensors[5].start.x = -halfWidth;
        collisionSensors[6].start.x = halfWidth;
        collisionSensors[5].start.y = wallOffset;
        collisionSensors[6].start.y = wallOffset;

        collisionSensors[7].start.x = -halfWidth;
        collisionSensors[8].start.x = halfWidth;
        // The low side sensors sit 1 unit above the bottom edge here, but 2 units above it in the
        // grounded layout.
        collisionSensors[7].start.y = 1 - halfHeight;
        collisionSensors[8].start.y = 1 - halfHeight;

        collisionSensors[9].start.x = -halfWidth;
        collisionSensors[10].start.x = halfWidth;
        collisionSensors[9].start.y = halfHeight - 2;
        collisionSensors[10].start.y = halfHeight - 2;

        collisionSensors[11].start.x = -halfWidth + 2;
        collisionSensors[12].start.x = 0;
        collisionSensors[13].start.x = (halfWidth) - 2;

        collisionSensors[11].start.y = halfHeight;
        collisionSensors[12].start.y = halfHeight;
        collisionSensors[13].start.y = halfHeight;

        // The offsets above are relative to the centre; this loop moves them into world space.
        for (int i = 0; i < SENSOR_COUNT; i++) {
            collisionSensors[i].start.x += position.x;
            collisionSensors[i].start.y += position.y;
        }
    }

    /// <summary>
    /// Builds the grounded layout in the object's local frame, then rotates it by sensorAngle about
    /// the centre and translates it. Each floor sensor gets three points: start at the foot,
    /// gripStart 12 units above it and end 12 units below it. The ground cast therefore spans 24
    /// units across the foot line.
    /// </summary>
    private void PositionSensorsOnGround() {
        collisionSensors[0].start.x = -halfWidth + 2;
        collisionSensors[1].start.x = 0;
        collisionSensors[2].start.x = (halfWidth) - 2;
        collisionSensors[3].start.x = (halfWidth) * -0.5f;
        collisionSensors[4].start.x = (halfWidth) * 0.5f;

        collisionSensors[0].end.x = collisionSensors[0].start.x;
        collisionSensors[1].end.x = collisionSensors[1].start.x;
        collisionSensors[2].end.x = collisionSensors[2].start.x;
        collisionSensors[3].end.x = collisionSensors[3].start.x;
        collisionSensors[4].end.x = collisionSensors[4].start.x;

        collisionSensors[0].gripStart.x = collisionSensors[0].start.x;
        collisionSensors[1].gripStart.x = collisionSensors[1].start.x;
        collisionSensors[2].gripStart.x = collisionSensors[2].start.x;
        collisionSensors[3].gripStart.x = collisionSensors[3].start.x;
        collisionSensors[4].gripStart.x = collisionSensors[4].start.x;

        collisionSensors[0].start.y = -halfHeight;
        collisionSensors[1].start.y = -halfHeight;
        collisionSensors[2].start.y = -halfHeight;
        collisionSensors[3].start.y = -halfHeight;
        collisionSensors[4].start.y = -halfHeight;

        collisionSensors[0].gripStart.y = -halfHeight + 12;
        collisionSensors[1].gripStart.y = -halfHeight + 12;
        collisionSensors[2].gripStart.y = -halfHeight + 12;
        collisionSensors[3].gripStart.y = -halfHeight + 12;
        collisionSensors[4].gripStart.y = -halfHeight + 12;

        collisionSensors[0].end.y = -halfHeight - 12;
        collisionSensors[1].end.y = -halfHeight - 12;
        collisionSensors[2].end.y = -halfHeight - 12;
        collisionSensors[3].end.y = -halfHeight - 12;
        collisionSensors[4].end.y = -halfHeight - 12;

        collisionSensors[5].start.x = -halfWidth;
        collisionSensors[6].start.x = halfWidth;
        collisionSensors[5].start.y = wallOffset;
        collisionSensors[6].start.y = wallOffset;

        // The horizontal casts in GroundCollision begin at gripStart. For the side sensors that
        // point is on the vertical centre line at the same height, so the cast covers the whole
        // half-width.
        collisionSensors[5].gripStart.x = 0;
        collisionSensors[6].gripStart.x = 0;
        collisionSensors[5].gripStart.y = wallOffset;
        collisionSensors[6].gripStart.y = wallOffset;

        collisionSensors[7].start.x = -halfWidth;
        collisionSensors[8].start.x = halfWidth;
        collisionSensors[7].start.y = 2 - halfHeight;
        collisionSensors[8].start.y = 2 - halfHeight;

        collisionSensors[7].gripStart.x = 0;
        collisionSensors[8].gripStart.x = 0;
        collisionSensors[7].gripStart.y = 2 - halfHeight;
        collisionSensors[8].gripStart.y = 2 - halfHeight;

        collisionSensors[9].start.x = -halfWidth;
        collisionSensors[10].start.x = halfWidth;
        collisionSensors[9].start.y = halfHeight - 2;
        collisionSensors[10].start.y = halfHeight - 2;

        collisionSensors[9].gripStart.x = 0;
        collisionSensors[10].gripStart.x = 0;
        collisionSensors[9].gripStart.y = halfHeight - 2;
        collisionSensors[10].gripStart.y = halfHeight - 2;

        // Sensors 11-13 get only x here and are left out of the rotation loop below.
        // GroundCollision never casts from them.
        collisionSensors[11].start.x = -halfWidth + 2;
        collisionSensors[12].start.x = 0;
        collisionSensors[13].start.x = (halfWidth) - 2;

        Quaternion q = Quaternion.Euler(0, 0, sensorAngle);
        // Maps sensorAngle to its band. For example, 30 gives (30 + 45 + 360) % 360 / 90 = 0, 100
        // gives 145 / 90 = 1, and 314 gives 359 / 90 = 3. The added 360 keeps the dividend
        // non-negative for angles down to -405.
        quadrant = (((int)sensorAngle + 45 + 360) % 360) / 90;

        // Each local point is multiplied by the quaternion, which rotates it about the centre, and
        // then position is added.
        for (int i = 0; i < 11; i++) {
            collisionSensors[i].start = q * collisionSensors[i].start;
            collisionSensors[i].gripStart = q * collisionSensors[i].gripStart;
            collisionSensors[i].end = q * collisionSensors[i].end;
            collisionSensors[i].start.x += position.x;
            collisionSensors[i].start.y += position.y;
            collisionSensors[i].gripStart.x += position.x;
            collisionSensors[i].gripStart.y += position.y;
            collisionSensors[i].end.x += position.x;
            collisionSensors[i].end.y += position.y;
        }
    }

    /// <summary>
    /// Chooses which side of the sensor set the air casts use, based on velocity relative to
    /// gravity.
    /// </summary>
    private void GetCollisionSides() {
        Vector2 relativeVelocity = new Vector2(velocity.x * FPStage.deltaTime, velocity.y * FPStage.deltaTime);
        relativeVelocity = Quaternion.Euler(0, 0, -gravityAngle) * velocity;
        
        // Positive relative x starts at the right sensor 6. Zero or negative x picks the left set,
        // starting at 5.
        if (relativeVelocity.x > 0) {
                collisionSideX = 6;
        }else{
                collisionSideX = 5;
        }

        // Upward relative motion casts from the top sensors 11-13. Anything else, including zero,
        // casts from the bottom sensors 0-2.
        if (relativeVelocity.y > 0) {
            collisionSideY = 11;
        }else{
            collisionSideY = 0;
        }
    }

    /// <summary>
    /// Airborne step. It resolves horizontal motion first, then vertical motion, then applies the
    /// clamped destination and turns any contacts into velocity and state changes.
    /// </summary>
    private void AirCollision() {
        PositionSensorsInAir();
        GetCollisionSides();
        
        destination.x = velocity.x * FPStage.deltaTime;
        destination.y = velocity.y * FPStage.deltaTime;
        int selectedSensor = -1;
        float dist;
        float minDist = 9999999f;

        // Horizontal checking
        for (int i = collisionSideX; i < 11; i += 2) {
            collisionSensors[i].end.x = collisionSensors[i].start.x + destination.x;
            collisionSensors[i].end.y = collisionSensors[i].start.y;
            
            if (Physics2D.LinecastNonAlloc(collisionSensors[i].start, collisionSensors[i].end, collisionSensors[i].result, collisionLayer) > 0) {
                // Wall sensors 5 and 6 ignore "Terrain Platform" hits and any hit whose normal is
                // exactly vertical, so flat floors and ceilings do not stop sideways motion.
                if (i < 7) {		// Wall
                    if (collisionSensors[i].result[0].collider.tag != "Terrain Platform") {
                        if (Mathf.Abs(collisionSensors[i].result[0].normal.y) < 1) {
                            collisionSensors[i].collision = true;
                            dist = Mathf.Abs(Vector2.Distance(collisionSensors[i].result[0].point, collisionSensors[i].start));
                            if (dist < minDist) {
                                selectedSensor = i;
                                minDist = dist;	
                            }
                        
                        }else{
                            collisionSensors[i].collision = false;
                        }
                    }else{
                        collisionSensors[i].collision = false;
                    }
                    
                } else {				// Ceiling
                    // Side sensors 7-10 also ignore "Terrain Solid", and any surface whose normal
                    // has |y| of 0.9 or more, so they only report steep faces.
                    if (collisionSensors[i].result[0].collider.tag != "Terrain Platform" && 
                        collisionSensors[i].result[0].collider.tag != "Terrain Solid") {
                        if (Mathf.Abs(collisionSensors[i].result[0].normal.y) < 0.9f) {
                            collisionSensors[i].collision = true;
                            dist = Mathf.Abs(Vector2.Distance(collisionSensors[i].result[0].point, collisionSensors[i].start));
                            if (dist < minDist) {
                                selectedSensor = i;
                                minDist = dist;		
                            }
                        }else{
                            collisionSensors[i].collision = false;
                        }
                    }else{
                        collisionSensors[i].collision = false;
                    }
                }
            }
        }

        // Stop Horizontal Velocity if hit wall
        if (selectedSensor > -1) {
            // The closest accepted hit shortens horizontal motion so it ends at the hit point.
            // Setting -1 records the wall contact for the On Hit step.
            colliderWall = collisionSensors[selectedSensor].result[0].collider;
            destination.x = collisionSensors[selectedSensor].result[0].point.x - collisionSensors[selectedSensor].start.x;
            collisionSideX = -1;
        }
    
        // Vertical checking
        int tempI = collisionSideY;
        int count = collisionSideY + 3;
        for (int i = tempI; i < count; i++) {
            collisionSensors[i].end.x = collisionSensors[i].start.x;
            collisionSensors[i].end.y = collisionSensors[i].start.y + destination.y;
            
            if (Physics2D.LinecastNonAlloc(collisionSensors[i].start, collisionSensors[i].end, collisionSensors[i].result, collisionLayer) > 0) {
                collisionSensors[i].collision = true;
            }else{
                collisionSensors[i].collision = false;
            }
        }

        // Stop Vertical Velocity
        selectedSensor = -1;
        dist = 0;
        minDist = 999999;

        // Picks the closest vertical hit whose normal is not exactly horizontal, so a pure side
        // wall never becomes a floor or ceiling.
        for (int i = tempI; i < count; i++) {
            if (collisionSensors[i].collision) {
                    dist = Mathf.Abs(Vector2.Distance(collisionSensors[i].result[0].point, collisionSensors[i].start));
                    if (dist < minDist) {
                        if(Mathf.Abs(collisionSensors[i].result[0].normal.x) < 1){	
                            selectedSensor = i;
                            minDist = dist;	
                        }
                    }
            }
        }

        if (selectedSensor > -1) {
            // A "Terrain Platform" hit only counts while moving along gravity (relative y below
            // zero). Rising objects, which cast from the top sensors, pass through such platforms.
            if (collisionSensors[selectedSensor].result[0].collider.tag == "Terrain Platform") {
                
                Vector2 relativeVelocity = Quaternion.Euler(0, 0, -gravityAngle) * velocity;
                if (relativeVelocity.y < 0) {

                    if (collisionSideY == 0) {    // Floor
                        collisionSideY = -1;
                    }else{                        // Ceiling
                        collisionSideY = -2;
                    }
                      
                    destination.y = collisionSensors[selectedSensor].result[0].point.y - collisionSensors[selectedSensor].start.y;
                    // The angle comes from the surface normal as atan2(normal.x, normal.y),
                    // negated and then wrapped. A normal of (0, 1) gives 0, (-0.707, 0.707) gives
                    // 45, and (0.707, 0.707) gives -45, which wraps to 315.
                    groundAngle = Mathf.Atan2(collisionSensors[selectedSensor].result[0].normal.x, 
                                                                        collisionSensors[selectedSensor].result[0].normal.y) * Mathf.Rad2Deg * -1;
                    groundAngle = Mathf.Repeat(groundAngle + 360, 360);
                }

            } else {
                if (collisionSideY == 0) {    // Floor
                    collisionSideY = -1;
                }else{                        // Ceiling
                    collisionSideY = -2;
                }
                  
                // A ceiling contact also sets groundAngle; a normal of (0, -1) gives 180.
                destination.y = collisionSensors[selectedSensor].result[0].point.y - collisionSensors[selectedSensor].start.y;
                groundAngle = Mathf.Atan2(collisionSensors[selectedSensor].result[0].normal.x, 
                                        collisionSensors[selectedSensor].result[0].normal.y) * Mathf.Rad2Deg * -1;
                groundAngle = Mathf.Repeat(groundAngle + 360, 360);
            }
        }

        // Apply Terrain Destination
        position.x += destination.x;
        position.y += destination.y;

        // On Hit
        if (collisionSideX < 0 || collisionSideY < 0) {
                
            // A negative side marker means a contact. Velocity is reworked in the gravity-relative
            // frame and rotated back at the end.
            Vector2 relativeVelocity = Quaternion.Euler(0, 0, -gravityAngle) * velocity;

            // Wall
            if (collisionSideX == -1) {
                // A wall contact removes sideways motion relative to gravity and removes any speed
                // along the ground.
                relativeVelocity.x = 0;
                groundVel = 0;
            }

            // Floor / Ceiling
            switch (collisionSideY) {
                case -1:               // Floor
                    // Landing turns air velocity into groundVel by slope band. Below 30 degrees or
                    // above 333, only x carries over. From 30 to 60, or 300 to 333, x is kept if
                    // |x| exceeds 0.84 times |y|; otherwise y is scaled by 0.84. On steeper slopes
                    // the larger component is taken unscaled. The sign of y is flipped on the
                    // 180-360 side. Example: at 45 degrees a relative velocity of (2, -10) gives
                    // groundVel -8.4.
                    onGround = true;
                    colliderGround = collisionSensors[selectedSensor].result[0].collider;
                    // Find groundVel
                    if (groundAngle < 180) {
                        // 0 - 180
                        if (groundAngle < 30) {
                            groundVel = relativeVelocity.x;
                        } else if (groundAngle < 60) {
                            if (Mathf.Abs(relativeVelocity.x) > (Mathf.Abs(relativeVelocity.y) * 0.84f)) {
                                groundVel = relativeVelocity.x;
                            } else {
                                groundVel = (relativeVelocity.y * 0.84f);
                            }
                        } else {
                            if (Mathf.Abs(relativeVelocity.x) > Mathf.Abs(relativeVelocity.y)) {
                                groundVel = relativeVelocity.x;
                            } else {
                                groundVel = relativeVelocity.y;
                            }
                        }

                    } else {
                        // 180 - 360
                        if (groundAngle > 333) {
                            groundVel = relativeVelocity.x;
                        } else if (groundAngle > 300) {
                            if (Mathf.Abs(relativeVelocity.x) > (Mathf.Abs(relativeVelocity.y) * 0.84f)) {
                                groundVel = relativeVelocity.x;
                            } else {
                                groundVel = (relativeVelocity.y * -0.84f);
                            }
                        } else {
                            if (Mathf.Abs(relativeVelocity.x) > Mathf.Abs(relativeVelocity.y)) {
                                groundVel = relativeVelocity.x;
                            } else {
                                groundVel = -relativeVelocity.y;
                            }
                        }
                    }
                    break;

                case -2:                // Ceiling
                    // A ceiling contact cancels only motion along the gravity axis; horizontal
                    // motion is kept.
                    colliderRoof = collisionSensors[selectedSensor].result[0].collider;
                    relativeVelocity.y = 0;
                    break;
            }
            // Rotating by plus gravityAngle undoes the earlier rotation and returns velocity to
            // world space.
            velocity = Quaternion.Euler (0, 0, gravityAngle) * relativeVelocity;
        }
    }

    /// <summary>
    /// Grounded step. It moves along the surface in sub-steps, stops at walls, snaps to the floor
    /// and updates groundAngle from the floor normals, or hands over to the air path.
    /// </summary>
    private void GroundCollision() {
        float destinationTotal = groundVel * FPStage.deltaTime;
        // Splits the frame's travel so each sub-step is under 16 units. For example, 40 units
        // gives (int)(40 / 16) + 1 = 3 steps of about 13.3. Zero travel still runs one step.
        int stepAmt = (int)(Mathf.Abs(destinationTotal) / 16.0f) + 1;
        destinationTotal /= stepAmt;
        // Zero groundVel picks the left side sensors.
        if (groundVel > 0) {
                collisionSideX = 6;
        }else{
                collisionSideX = 5;
        }

        // Step the movement to ensure collision works
        for (int stepCount = 0; stepCount < stepAmt; stepCount++) {
            if (groundVel != 0 || mustRotate) { 
                sensorAngle = groundAngle;
            }
            
            // Velocity is kept in step with groundVel along groundAngle. Destination follows
            // sensorAngle, which equals groundAngle here whenever groundVel is non-zero.
            velocity.x = groundVel * Mathf.Cos(groundAngle * Mathf.Deg2Rad);
            velocity.y = groundVel * Mathf.Sin(groundAngle * Mathf.Deg2Rad);
            
            destination.x = destinationTotal * Mathf.Cos(sensorAngle * Mathf.Deg2Rad);
            destination.y = destinationTotal * Mathf.Sin(sensorAngle * Mathf.Deg2Rad);
            PositionSensorsOnGround();
            
            int selectedSensor = -1;
            float angleTotal = 0;
            float angleAverage;
            float dist;
            float minDist = 999999f;
            Vector2 normalAverage;

            // Horizontal checking
            for (int i = collisionSideX; i < 11; i += 2) {
                collisionSensors[i].end.x = collisionSensors[i].start.x + destination.x;
                collisionSensors[i].end.y = collisionSensors[i].start.y + destination.y;
                
                if (Physics2D.LinecastNonAlloc(collisionSensors[i].gripStart, collisionSensors[i].end, collisionSensors[i].result, collisionLayer) > 0) {
                    // Unlike the air path, no normal test is applied. Wall sensors skip only
                    // platforms, and sensors 7-10 skip platforms and "Terrain Solid".
                    if (i < 7) {		// Wall
                        if (collisionSensors[i].result[0].collider.tag != "Terrain Platform") {
                            collisionSensors[i].collision = true;
                            dist = Mathf.Abs(Vector2.Distance(collisionSensors[i].result[0].point, collisionSensors[i].gripStart));
                            if (dist < minDist) {
                                selectedSensor = i;
                                minDist = dist;	
                            }
                        } else {
                            collisionSensors[i].collision = false;
                        }
                    } else {				// Ceiling
                        if (collisionSensors[i].result[0].collider.tag != "Terrain Platform" && 
                            collisionSensors[i].result[0].collider.tag != "Terrain Solid") {
                            
                            collisionSensors[i].collision = true;
                            dist = Mathf.Abs(Vector2.Distance(collisionSensors[i].result[0].point, collisionSensors[i].gripStart));
                            if (dist < minDist) {
                                selectedSensor = i;
                                minDist = dist;		
                            }
                        } else {
                            collisionSensors[i].collision = false;
                        }
                    }
                }
            }
            
            // Stop Horizontal Velocity
            if (selectedSensor > -1) {
                // A wall stops ground speed and sets this sub-step's move to reach the hit point.
                // Setting stepCount ends the sub-step loop after this pass.
                colliderWall = collisionSensors[selectedSensor].result[0].collider;
                groundVel = 0;
                destination.x = collisionSensors[selectedSensor].result[0].point.x - collisionSensors[selectedSensor].start.x;
                destination.y = collisionSensors[selectedSensor].result[0].point.y - collisionSensors[selectedSensor].start.y;
                stepCount = stepAmt;
                collisionSideX = -1;
            }
            
            // Determine ground angle by average normals
            selectedSensor = -1;
            angleTotal = 0;
            dist = 0;
            minDist = 999999;
            normalAverage.x = 0;
            normalAverage.y = 0;

            // Each floor sensor's grip segment is shifted by the planned move, then cast across
            // the foot line in the rotated frame.
            for (int i = 0; i < 5; i++) {
                collisionSensors[i].gripStart.x += destination.x;
                collisionSensors[i].gripStart.y += destination.y;

                collisionSensors[i].end.x += destination.x;
                collisionSensors[i].end.y += destination.y;

                if (Physics2D.LinecastNonAlloc(collisionSensors[i].gripStart , collisionSensors[i].end, collisionSensors[i].result, collisionLayer) > 0) {
                    angleAverage = Mathf.Atan2(collisionSensors[i].result[0].normal.x, collisionSensors[i].result[0].normal.y) * Mathf.Rad2Deg * -1;
                    // A hit counts only if its angle is within 80 degrees of groundAngle. The +360
                    // test covers wrap-around: with groundAngle 350 and a raw hit angle of -5,
                    // |355 - 350| = 5 passes.
                    if ((Mathf.Abs(angleAverage - groundAngle) < 80) || (Mathf.Abs((angleAverage + 360) - groundAngle) < 80)) {
                        collisionSensors[i].collision = true;
                        normalAverage += collisionSensors[i].result[0].normal;
                        angleTotal ++;
                        dist = Mathf.Abs(Vector2.Distance(collisionSensors[i].result[0].point, collisionSensors[i].gripStart));
                        if (dist < minDist) {
                            selectedSensor = i;
                            minDist = dist;
                        }
                    }else{
                        collisionSensors[i].collision = false;
                    }

                }else{
                    collisionSensors[i].collision = false;
                }
            }

            if (selectedSensor > -1) {
                // After a wall hit, the floor snap can only shorten the move. The hit offset
                // replaces destination only when its squared length is smaller.
                if (collisionSideX < 0) {	
                    Vector2 hit;
                    hit.x = collisionSensors[selectedSensor].result[0].point.x - collisionSensors[selectedSensor].start.x;
                    hit.y = collisionSensors[selectedSensor].result[0].point.y - collisionSensors[selectedSensor].start.y;
                    if (((hit.x * hit.x) + (hit.y * hit.y)) < ((destination.x * destination.x) + (destination.y * destination.y))) {
                        destination = hit;
                    }
                    
                    
                }else{
                    // Otherwise destination becomes the offset from the closest sensor's foot to
                    // its hit point, which snaps the object onto the surface.
                    destination.x = collisionSensors[selectedSensor].result[0].point.x - collisionSensors[selectedSensor].start.x;
                    destination.y = collisionSensors[selectedSensor].result[0].point.y - collisionSensors[selectedSensor].start.y;
                }
                
                // angleTotal counts the accepted hits and is at least one here, because
                // selectedSensor was set. Averaging their normals smooths the angle over uneven
                // ground.
                normalAverage.x /= angleTotal;
                normalAverage.y /= angleTotal;

                groundAngle = Mathf.Atan2(normalAverage.x, normalAverage.y) * Mathf.Rad2Deg * -1;
                groundAngle = Mathf.Repeat(groundAngle + 360, 360);
                colliderGround = collisionSensors[selectedSensor].result[0].collider;
                
            }else{          // LEAVING GROUND ------------------------------------------
                // No floor sensor hit anything. Velocity is set from groundVel and groundAngle
                // before either changes, so the air path continues with the same motion.
                velocity.x = groundVel * Mathf.Cos(groundAngle * Mathf.Deg2Rad);
                velocity.y = groundVel * Mathf.Sin(groundAngle * Mathf.Deg2Rad);
                // If the object is nearly stopped on flat ground with no rotation request, it
                // stays grounded and groundAngle turns to 90 or 270 according to facing. Otherwise
                // it becomes airborne, the sub-step loop ends and groundAngle resets to 0.
                if ((Mathf.Abs(groundVel) < 1 && groundAngle == 0) && !mustRotate) {
                    if (direction == FPDirection.FACING_RIGHT) {
                        groundAngle = 90;
                    }else{
                        groundAngle = 270;
                    }
                }else{
                    onGround = false;
                    stepCount = stepAmt;
                    groundAngle = 0;
                }
            }
            
            // Apply Terrain Destination
            position.x += destination.x;
            position.y += destination.y;
        } 
    }
}
