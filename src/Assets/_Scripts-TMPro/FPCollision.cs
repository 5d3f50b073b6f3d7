/*
 * Tests overlap between 2D hit boxes and circles, and pushes objects out of solid boxes. The
 * CheckAABB overloads shift each box by its object's position, mirror it when the object's x scale
 * is negative, and compare edges. CheckOOBB handles rotated boxes in three steps: a distance-based
 * early rejection, a corner-in-box test in one box's local frame, and edge crossings via
 * CheckLineIntersection paired through boxIndices. The terrain checks sweep a box or circle along
 * the object's last-frame velocity with Physics2D casts into the shared rayResult buffer.
 * SolidAABB moves objectB out of objectA and returns a SIDE constant.
 */
using UnityEngine;

public class FPCollision
{
		public const int SIDE_TOP = 1;
		public const int SIDE_LEFT = 2;
		public const int SIDE_RIGHT = 3;
		public const int SIDE_BOTTOM = 4;
		public const int PLATFORM_TOP = SIDE_TOP;
		// The way a solid platform is pushed: right by something on its left side.
		public const int PLATFORM_LEFT = SIDE_RIGHT;
		/// <summary>
		/// Mirrored the same way: a platform touched on its right side pushes the other object
		/// left.
		/// </summary>
		public const int PLATFORM_RIGHT = SIDE_LEFT;
		public const int PLATFORM_BOTTOM = SIDE_BOTTOM;
		
		public FPCollision()
		{
		}
		
		// hit box index map
		private static int [] boxIndices = new int[8] {  0, 1, 0, 2, 1, 3, 2, 3 }; 
		/// <summary>
		/// Single-slot result buffer shared by both terrain casts, which only report whether the
		/// count of hits is above zero.
		/// </summary>
		private static RaycastHit2D [] rayResult = new RaycastHit2D[] { new RaycastHit2D() };
		
		// useRotation objects not taken into account
		public static bool CheckAABB( FPBaseObject objectA, FPHitBox rectA, FPBaseObject objectB, FPHitBox rectB )
		{
			// A disabled box never collides, whatever the positions.
			if( !rectA.enabled || !rectB.enabled )
				return false;
			
			// check in local space (horizontal flipping coordinates)
			if( objectA.scale.x < 0.0f ) { float t = rectA.left; rectA.left = -rectA.right; rectA.right = -t; }
			// Mirroring example: left = -3, right = 5 becomes left = -5, right = 3, so the box
			// keeps its width but sits on the other side of the position.
			if( objectB.scale.x < 0.0f ) { float t = rectB.left; rectB.left = -rectB.right; rectB.right = -t; }
			
			// Comparisons are strict, so boxes that only share an edge do not overlap. Example: A
			// at x 0 with right 10, B at x 14 with left -4 gives 10 < 10, which is false, so there
			// is no hit.
			if( objectA.position.x + rectA.left < objectB.position.x + rectB.right
				&& objectA.position.x + rectA.right > objectB.position.x + rectB.left
				&& objectA.position.y + rectA.top > objectB.position.y + rectB.bottom
				&& objectA.position.y + rectA.bottom < objectB.position.y + rectB.top )
			{
				return true;
			}
			return false;
		}
		
		// useRotation objects not taken into account
		public static bool CheckAABB( FPBaseObject objectA, float leftA, float topA, float rightA, float bottomA, FPBaseObject objectB, FPHitBox rectB )
		{
			// Box A's offsets are used as given and are not mirrored by A's scale; only box B is
			// flipped.
			if( !rectB.enabled )
				return false;
			
			// check in local space (horizontal flipping coordinates)
			if( objectB.scale.x < 0.0f ) { float t = rectB.left; rectB.left = -rectB.right; rectB.right = -t; }
			
			if( objectA.position.x + leftA < objectB.position.x + rectB.right
				&& objectA.position.x + rightA > objectB.position.x + rectB.left
				&& objectA.position.y + topA > objectB.position.y + rectB.bottom
				&& objectA.position.y + bottomA < objectB.position.y + rectB.top )
			{
				return true;
			}
			return false;
		}
		
		// useRotation objects not taken into account
		public static bool CheckAABB( FPBaseObject objectA, FPHitBox rectA, FPBaseObject objectB, float leftB, float topB, float rightB, float bottomB )
		{
			// Box B's offsets are used as given and are not mirrored by B's scale.
			if( !rectA.enabled )
				return false;
			
			// check in local space (horizontal flipping coordinates)
			if( objectA.scale.x < 0.0f ) { float t = rectA.left; rectA.left = -rectA.right; rectA.right = -t; }
			
			if( objectA.position.x + rectA.left < objectB.position.x + rightB
				&& objectA.position.x + rectA.right > objectB.position.x + leftB
				&& objectA.position.y + rectA.top > objectB.position.y + bottomB
				&& objectA.position.y + rectA.bottom < objectB.position.y + topB )
			{
				return true;
			}
			return false;
		}
		
		// useRotation objects not taken into account
		public static bool CheckAABB( FPBaseObject objectA, float leftA, float topA, float rightA, float bottomA, FPBaseObject objectB, float leftB, float topB, float rightB, float bottomB )
		{
			// Neither box is enabled-checked or mirrored; all eight offsets are used exactly as
			// passed.
			if( objectA.position.x + leftA < objectB.position.x + rightB
				&& objectA.position.x + rightA > objectB.position.x + leftB
				&& objectA.position.y + topA > objectB.position.y + bottomB
				&& objectA.position.y + bottomA < objectB.position.y + topB)
			{
				return true;
			}
			return false;
		}
		
		
		// in local (non-rotated) space for object A
		public static bool CheckOOBB( FPBaseObject objectA, FPHitBox rectA, FPBaseObject objectB, FPHitBox rectB )
		{
			if( !rectA.enabled || !rectB.enabled )
				return false;
			
			// check in local space (horizontal flipping coordinates)
			if( objectA.scale.x < 0.0f ) { float t = rectA.left; rectA.left = -rectA.right; rectA.right = -t; }
			if( objectB.scale.x < 0.0f ) { float t = rectB.left; rectB.left = -rectB.right; rectB.right = -t; }
			
			// dist1 and dist2 become the largest extent of each box from its object's origin,
			// taken over all four sides.
			float dist1 = -rectA.left;
			float dist2 = -rectB.left;
			
			if( rectA.right > dist1 ) dist1 = rectA.right;
			if( rectA.top > dist1 ) dist1 = rectA.top;
			if( -rectA.bottom > dist1 ) dist1 = -rectA.bottom;
			
			if( rectB.right > dist2 ) dist2 = rectB.right;
			if( rectB.top > dist2 ) dist2 = rectB.top;
			if( -rectB.bottom > dist2 ) dist2 = -rectB.bottom;
			
			// The doubled sum of both extents bounds how far apart the centres can be while the
			// boxes touch. Example: extents 8 and 4 give a limit of 24, so centres 25 apart are
			// rejected.
			dist1 += dist2;
			dist1 *= 2;
			
			Vector2 diff2 = objectA.position - objectB.position;
			if( (diff2.x * diff2.x + diff2.y * diff2.y) > dist1 * dist1 )
				return false;
			
			// Corners are ordered top-left, top-right, bottom-left, bottom-right; boxIndices pairs
			// them into the edges (0,1), (0,2), (1,3), (2,3).
			Vector2 [] Va = new Vector2[ 4 ];
			Vector2 [] Vb = new Vector2[ 4 ];
			
			Va[0].x = rectA.left; Va[0].y = rectA.top;
			Va[1].x = rectA.right; Va[1].y = rectA.top;
			Va[2].x = rectA.left; Va[2].y = rectA.bottom;
			Va[3].x = rectA.right; Va[3].y = rectA.bottom;
			
			Vb[0].x = rectB.left; Vb[0].y = rectB.top;
			Vb[1].x = rectB.right; Vb[1].y = rectB.top;
			Vb[2].x = rectB.left; Vb[2].y = rectB.bottom;
			Vb[3].x = rectB.right; Vb[3].y = rectB.bottom;
			
			// The box with the larger width plus height becomes the reference frame, and the other
			// box's corners are tested inside it. A box can only fit inside another whose width
			// plus height is at least as large, so testing the smaller box's corners also catches
			// full containment. On a tie, box B is the reference.
			if( (rectA.right - rectA.left) + (rectA.top - rectA.bottom) > (rectB.right - rectB.left) + (rectB.top - rectB.bottom) )
			{
				// transform to center of object B
				if( objectB.useRotation )
				{
					// Rotates B's corners by B's angle, moves them to world space, then makes them
					// relative to A's position, in that order.
					Quaternion rot = Quaternion.Euler( 0.0f, 0.0f, objectB.angle );
					Vb[0] = rot * Vb[0];
					Vb[1] = rot * Vb[1];
					Vb[2] = rot * Vb[2];
					Vb[3] = rot * Vb[3];
				}
				Vb[0] += objectB.position;
				Vb[1] += objectB.position;
				Vb[2] += objectB.position;
				Vb[3] += objectB.position;
				Vb[0] -= objectA.position;
				Vb[1] -= objectA.position;
				Vb[2] -= objectA.position;
				Vb[3] -= objectA.position;
				// transform to local space of object A
				if( objectA.useRotation )
				{
					// The inverse of A's angle brings the points into A's unrotated frame, where
					// rectA's edges are axis-aligned.
					Quaternion rot = Quaternion.Euler( 0.0f, 0.0f, -objectA.angle );
					Vb[0] = rot * Vb[0];
					Vb[1] = rot * Vb[1];
					Vb[2] = rot * Vb[2];
					Vb[3] = rot * Vb[3];
				}
				// test AABB
				if( Vb[0].x > rectA.left && Vb[0].x < rectA.right && Vb[0].y < rectA.top && Vb[0].y > rectA.bottom )
					return true;
				// Strict bounds mean a corner lying exactly on an edge does not count; the edge
				// test below may still catch it.
				if( Vb[1].x > rectA.left && Vb[1].x < rectA.right && Vb[1].y < rectA.top && Vb[1].y > rectA.bottom )
					return true;
				if( Vb[2].x > rectA.left && Vb[2].x < rectA.right && Vb[2].y < rectA.top && Vb[2].y > rectA.bottom )
					return true;
				if( Vb[3].x > rectA.left && Vb[3].x < rectA.right && Vb[3].y < rectA.top && Vb[3].y > rectA.bottom )
					return true;
			}
			else
			{
				// transform to center of object A
				if( objectA.useRotation )
				{
					// Mirror of the branch above: A's corners are carried into B's local frame.
					Quaternion rot = Quaternion.Euler( 0.0f, 0.0f, objectA.angle );
					Va[0] = rot * Va[0];
					Va[1] = rot * Va[1];
					Va[2] = rot * Va[2];
					Va[3] = rot * Va[3];
				}
				Va[0] += objectA.position;
				Va[1] += objectA.position;
				Va[2] += objectA.position;
				Va[3] += objectA.position;
				Va[0] -= objectB.position;
				Va[1] -= objectB.position;
				Va[2] -= objectB.position;
				Va[3] -= objectB.position;
				// transform to local space of object B
				if( objectB.useRotation )
				{
					Quaternion rot = Quaternion.Euler( 0.0f, 0.0f, -objectB.angle );
					Va[0] = rot * Va[0];
					Va[1] = rot * Va[1];
					Va[2] = rot * Va[2];
					Va[3] = rot * Va[3];
				}
				// test AABB
				if( Va[0].x > rectB.left && Va[0].x < rectB.right && Va[0].y < rectB.top && Va[0].y > rectB.bottom )
					return true;
				if( Va[1].x > rectB.left && Va[1].x < rectB.right && Va[1].y < rectB.top && Va[1].y > rectB.bottom )
					return true;
				if( Va[2].x > rectB.left && Va[2].x < rectB.right && Va[2].y < rectB.top && Va[2].y > rectB.bottom )
					return true;
				if( Va[3].x > rectB.left && Va[3].x < rectB.right && Va[3].y < rectB.top && Va[3].y > rectB.bottom )
					return true;
			}
			
			// At this point both corner arrays share one frame, because the array left
			// untransformed is already local to the reference box. All 16 pairs of the four edges
			// of each box are tested.
			for( int i=0; i<8; i+=2 )
			{
				for( int j=0; j<8; j+=2 )
				{
					if( CheckLineIntersection( Va[ boxIndices[ i ] ], 
											   Va[ boxIndices[ i + 1 ] ], 
											   Vb[ boxIndices[ j ] ], 
											   Vb[ boxIndices[ j + 1 ] ] ) )
					{
						return true;
					}
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Segment test for p1→p2 against p3→p4. It solves p1 + a·(p2−p1) = p3 + b·(p4−p3), where a
		/// = rxs/sxr and b = txr/sxr. It checks 0 ≤ a, b ≤ 1 by comparing numerator against
		/// denominator with the sign taken into account, so no division is needed.
		/// </summary>
		private static bool CheckLineIntersection( Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4 )
		{
			Vector2 r = p2 - p1;
			Vector2 s = p3 - p4;
			Vector2 t = p1 - p3;
			
			float rxs = s.y * t.x - s.x * t.y;
			float sxr = r.y * s.x - r.x * s.y;
			float txr = r.x * t.y - r.y * t.x;
			float invsxr = r.y * s.x - r.x * s.y;
			
			// A zero cross product means the segments are parallel; they report no intersection
			// even when they lie on the same line and overlap.
			if( sxr == 0.0f || invsxr == 0.0f )
			{
				return false;
			}
			else if( sxr > 0.0f )
			{
				// Example: p1 (0,0), p2 (2,0), p3 (1,-1), p4 (1,1) give rxs = 2, txr = 2 and sxr =
				// 4, so a = b = 0.5 and the segments cross. Endpoint contact (a or b equal to 0 or
				// 1) counts as a crossing.
				if( rxs < 0.0f || rxs > sxr )
					return false;
			}
			else
			{
				if( rxs > 0.0f || rxs < sxr )
					return false;
			}
			if( invsxr > 0.0f )
			{
				if( txr < 0.0f || txr > invsxr )
					return false;
			}
			else
			{
				if( txr > 0.0f || txr < invsxr )
					return false;
			}
			
			return true;
		}
		
		
		/// <summary>
		/// Compares squared distances, so no square root is needed. Circles that exactly touch
		/// return false.
		/// </summary>
		public static bool CheckCircle( FPBaseObject objectA, float radiusA, FPBaseObject objectB, float radiusB )
		{
			Vector2 pdiff = objectA.position - objectB.position;
			float rdiff = radiusA + radiusB;
			if( ( pdiff.x * pdiff.x + pdiff.y * pdiff.y ) < rdiff * rdiff )
				return true;
			return false;
		}
		
		
		public static bool CheckTerrainOOBB( FPBaseObject objectA, FPHitBox rectA )
		{
			// Mirrors the box for a negative x scale, the same way as the AABB checks.
			if( objectA.scale.x < 0.0f )
			{
				float tmp = rectA.left;
				rectA.left = -rectA.right;
				rectA.right = -tmp;
			}
			
			// The cast starts at the box centre as it was one frame earlier (position minus
			// velocity times deltaTime). It sweeps along velocity for speed times deltaTime, so it
			// covers the path travelled during the last frame up to the current position.
			Vector2 offset = new Vector2();
			offset.x = objectA.position.x 
					 + ( rectA.left
					 + rectA.right ) * 0.5f
					 - objectA.velocity.x * FPStage.deltaTime;
			offset.y = objectA.position.y 
					 + ( rectA.top
					 + rectA.bottom ) * 0.5f
					 - objectA.velocity.y * FPStage.deltaTime;
					 
			Vector2 size = new Vector2();
			size.x = rectA.right - rectA.left;
			size.y = rectA.top - rectA.bottom;
			
			float distance = Mathf.Sqrt( objectA.velocity.x * objectA.velocity.x + objectA.velocity.y * objectA.velocity.y ) * FPStage.deltaTime;
			
			// Uses objectA.angle whether or not useRotation is set, and hits only colliders in
			// objectA.collisionLayer.
			if( Physics2D.BoxCastNonAlloc( offset, size, objectA.angle, objectA.velocity, rayResult, distance, objectA.collisionLayer ) > 0 )
				return true;
			
			return false;
		}
		
		// velocity should be 0 deltaTime
		public static bool CheckTerrainCircle( FPBaseObject objectA, float radius )
		{
			// As in the box version, the sweep starts at last frame's position and runs to the
			// current one. The circle is centred on the object's position with no hit-box offset.
			Vector2 offset = new Vector2();
			offset.x = objectA.position.x - objectA.velocity.x * FPStage.deltaTime;
			offset.y = objectA.position.y - objectA.velocity.y * FPStage.deltaTime;
			
			float distance = Mathf.Sqrt( objectA.velocity.x * objectA.velocity.x + objectA.velocity.y * objectA.velocity.y ) * FPStage.deltaTime;
			
			
			if( Physics2D.CircleCastNonAlloc( offset,
											  radius,
											  objectA.velocity,
											  rayResult,
											  distance,
											  objectA.collisionLayer ) > 0 )
				return true;
			
			return false;
		}
		
		// object A is not moving
		// object B is not moving
		public static int SolidAABB( FPBaseObject objectA, FPHitBox rectA, FPBaseObject objectB, FPHitBox rectB )
		{
			// objectA is the solid and stays put; only objectB's position and velocity change. The
			// two candidate positions start at B's current position, so a side that is not
			// detected leaves its candidate unmoved.
			Vector2 offsetHor = objectB.position;
			Vector2 offsetVer = objectB.position;
			float horDist;
			float verDist;
			int horResult = 0;
			int verResult = 0;
			
			if( objectA.scale.x < 0.0f )
			{
				float t = rectA.left;
				rectA.left = -rectA.right;
				rectA.right = -t;
			}
			
			if( objectB.scale.x < 0.0f )
			{
				float t = rectB.left;
				rectB.left = -rectB.right;
				rectB.right = -t;
			}
			
			// Shrinks A vertically by 1 for the side test, so that B resting flush on A's top or
			// bottom is not also read as a side contact.
			rectA.top -= 1;
			rectA.bottom += 1;
			
			// The side is chosen by comparing the objects' x positions, not edges. The <=
			// comparisons make exact contact count as a hit.
			if( objectB.position.x > objectA.position.x )
			{
				if( objectB.position.x + rectB.left <= objectA.position.x + rectA.right
					&& objectA.position.y + rectA.top > objectB.position.y + rectB.bottom
					&& objectA.position.y + rectA.bottom < objectB.position.y + rectB.top )
				{
					// Puts B's left edge on A's right edge. Example: A at x 0 with right 10, B
					// with left -4 gives B.x = 14.
					offsetHor.x = objectA.position.x + rectA.right - rectB.left;
					horResult = SIDE_RIGHT;
				}
			}
			else
			{
				if( objectB.position.x +  rectB.right >= objectA.position.x + rectA.left
					&& objectA.position.y + rectA.top > objectB.position.y + rectB.bottom
					&& objectA.position.y + rectA.bottom < objectB.position.y + rectB.top )
				{
					offsetHor.x = objectA.position.x + rectA.left - rectB.right;
					horResult = SIDE_LEFT;
				}
			}
			
			// Restores the vertical size and shrinks A horizontally by 1, so that B touching a
			// side is not read as resting on top or bottom.
			rectA.top += 1;
			rectA.bottom -= 1;
			rectA.left += 1;
			rectA.right -= 1;
			
			if( objectB.position.y > objectA.position.y )
			{
				if( objectB.position.y + rectB.bottom <= objectA.position.y + rectA.top
					&& objectA.position.x + rectA.left < objectB.position.x + rectB.right
					&& objectA.position.x + rectA.right > objectB.position.x + rectB.left )
				{
					offsetVer.y = objectA.position.y + rectA.top - rectB.bottom;
					verResult = SIDE_TOP;
				}
			}
			else
			{
				if( objectB.position.y  + rectB.top >= objectA.position.y + rectA.bottom
					&& objectA.position.x + rectA.left < objectB.position.x + rectB.right
					&& objectA.position.x + rectA.right > objectB.position.x + rectB.left )
				{
					offsetVer.y = objectA.position.y + rectA.bottom - rectB.top;
					verResult = SIDE_BOTTOM;
				}
			}
			
			// Squared displacement of each candidate; a side that was not detected gives 0.
			horDist = ( offsetHor.x - objectB.position.x ) * ( offsetHor.x - objectB.position.x ) 
					+ ( offsetHor.y - objectB.position.y ) * ( offsetHor.y - objectB.position.y );
			
			verDist = ( offsetVer.x - objectB.position.x ) * ( offsetVer.x - objectB.position.x ) 
					+ ( offsetVer.y - objectB.position.y ) * ( offsetVer.y - objectB.position.y );
			
			// Takes the side needing the smaller push, but falls back to the other side when the
			// nearer candidate was not detected. With no contact, both distances are 0; the
			// vertical branch then leaves B where it is and returns 0.
			if( horDist < verDist )
			{
				if( horResult > 0 || verResult == 0 )
				{
					// Clears only velocity that points back into A. SIDE_LEFT means B sits left of
					// A, so rightward motion is stopped; SIDE_RIGHT stops leftward motion.
					objectB.position = offsetHor;
					switch( horResult )
					{
					case SIDE_LEFT:
						if( objectB.velocity.x > 0.0f )
							objectB.velocity.x = 0.0f;
						break;
					case SIDE_RIGHT:
						if( objectB.velocity.x < 0.0f )
							objectB.velocity.x = 0.0f;
						break;
					}
					return horResult;
				}
				else
				{
					objectB.position = offsetVer;
					switch( verResult )
					{
					// SIDE_BOTTOM stops upward velocity of an object under A; SIDE_TOP stops
					// downward velocity of an object resting on A.
					case SIDE_BOTTOM:
						if( objectB.velocity.y > 0.0f )
							objectB.velocity.y = 0.0f;
						break;
					case SIDE_TOP:
						if( objectB.velocity.y < 0.0f )
							objectB.velocity.y = 0.0f;
						break;
					}
					return verResult;
				}
			}
			else
			{
				// When both pushes are equal and both sides were detected, the vertical push wins.
				if( verResult > 0 || horResult == 0 )
				{
					objectB.position = offsetVer;
					switch( verResult )
					{
					case SIDE_BOTTOM:
						if( objectB.velocity.y > 0.0f )
							objectB.velocity.y = 0.0f;
						break;
					case SIDE_TOP:
						if( objectB.velocity.y < 0.0f )
							objectB.velocity.y = 0.0f;
						break;
					}
					return verResult;
				}
				else
				{
					objectB.position = offsetHor;
					switch( horResult )
					{
					case SIDE_LEFT:
						if( objectB.velocity.x > 0.0f )
							objectB.velocity.x = 0.0f;
						break;
					case SIDE_RIGHT:
						if( objectB.velocity.x < 0.0f )
							objectB.velocity.x = 0.0f;
						break;
					}
					return horResult;
				}
			}
		}
}
