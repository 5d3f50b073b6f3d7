using UnityEngine;

// Types shared by every stage object (FPBaseObject and its subclasses).

// A state of an object's state machine: objects keep the current one in "state" and call it each frame.
public delegate void FPObjectState();

// FACING_LEFT must be 0: the code flips direction with "direction ^ FPDirection.FACING_RIGHT".
public enum FPDirection
{
	FACING_LEFT = 0,
	FACING_RIGHT = 1,
	RIGHT = FACING_RIGHT
}

// Other names the enemy scripts use for FACING_LEFT.
public static class Directions
{
	public const FPDirection LEFT = FPDirection.FACING_LEFT;
}

public static class Direction
{
	public const FPDirection LEFT = FPDirection.FACING_LEFT;
}

// How FPStage.UpdateObjectActivation turns an object on and off against the camera rectangle.
public enum FPActivationMode
{
	NEVER_ACTIVE,
	ALWAYS_ACTIVE,
	XY_RANGE,
	X_RANGE,
	Y_RANGE,
	XY_INVERT
}

// A box relative to an object's position, tested by FPCollision.
[System.Serializable]
public struct FPHitBox
{
	public float left;
	public float top;
	public float right;
	public float bottom;
	public bool enabled;
	public bool visible;
}

// Return codes of DamageCheck in FPBaseEnemy and FPBase360Enemy.
public enum FPDamageCheck
{
	NO_DAMAGE = 0,
	VULNERABLE = 1,
	KO = 2,
	BLOCKED = 3,
	FROZEN = 4
}

public enum FPExplodeType
{
	NONE,
	EXPLOSION,
	SMOKEBLAST,
	WHITEBURST,
	EGGBOMB
}

// Sides returned by FPCollision.SolidAABB.
public static class FPSolidHit
{
	public const int SENSOR_TOP = FPCollision.SIDE_TOP;
	public const int SENSOR_LEFT = FPCollision.SIDE_LEFT;
	public const int SENSOR_RIGHT = FPCollision.SIDE_RIGHT;
	public const int SENSOR_BOTTOM = FPCollision.SIDE_BOTTOM;
}

public static class FPMath
{
	public const float degToRad = Mathf.PI / 180f;
	public const float radToDeg = 180f / Mathf.PI;
}
