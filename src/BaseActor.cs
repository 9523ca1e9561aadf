/*
 * Base for destructible level objects, holding lives, the main visual child, sample points for
 * explosion checks and the joints to remove on death. Subclasses override the empty hooks.
 * DecreaseLive calls DecreaseLiveMovieClip on a hit that leaves lives and NoLives on the fatal
 * one, and DestroyMovieClip calls DestroyMovieClipActor before destroying the object.
 */
using System.Collections;
using UnityEngine;

public class BaseActor : MonoBehaviour {
	public int lives = 100;
	public bool canCountLives;
	protected bool _isDying;
	protected Transform __mainChild;
	public float friction;
	public float bounciness;
	public bool usePhysicsData = true;
	public bool hardCheckWithExplosion;

    public bool storedIsKinematicOption;
    public bool noNeedRestoreKinematicOption;

    public bool isHeavy;

    bool _canDecreaseLives = true;

	ArrayList _jointReferecncesList = new ArrayList();

	Vector2 __storedShiftedPosition;
	ArrayList _pointsForExplosion;

	protected void InitMainChild() {

		// Picks the first child whose name occurs inside the object's name, so an object named
		// "barrel3" selects a child named "barrel". With no match, the main child stays null.
		for (int i = 0; i < transform.childCount; i++) {
			Transform __item = transform.GetChild(i);
			if (gameObject.name.Contains(__item.name)) {
				__mainChild = __item;
				break;
			}
		}

		InitExplosionsPoints();
	}

	protected void InitExplosionsPoints() {
		_pointsForExplosion = new ArrayList();
		// The points are local offsets. A box gives its four corners from its size, a circle the
		// four ends of its axes, and any other collider type one zero point. The zero point added
		// at the end makes five points for a box or circle, two for other colliders, and one when
		// the hard check is off or no collider exists.
		if (hardCheckWithExplosion) {

			Collider2D __collider = GetComponent<Collider2D>();

			if (__collider) {
				if (__collider as BoxCollider2D) {
					BoxCollider2D __c = __collider as BoxCollider2D;

					_pointsForExplosion.Add(new Vector3(-__c.size.x / 2f, -__c.size.y / 2f, 0));
					_pointsForExplosion.Add(new Vector3(__c.size.x / 2f, -__c.size.y / 2f, 0));
					_pointsForExplosion.Add(new Vector3(-__c.size.x / 2f, __c.size.y / 2f, 0));
					_pointsForExplosion.Add(new Vector3(__c.size.x / 2f, __c.size.y / 2f, 0));
				} else if (__collider as CircleCollider2D) {
					CircleCollider2D __c = __collider as CircleCollider2D;

					float __radius = __c.radius;

					_pointsForExplosion.Add(new Vector3(__radius, 0, 0));
					_pointsForExplosion.Add(new Vector3(-__radius, 0, 0));
					_pointsForExplosion.Add(new Vector3(0, __radius, 0));
					_pointsForExplosion.Add(new Vector3(0, -__radius, 0));
				} else {
					_pointsForExplosion.Add(Vector3.zero);
				}
			}

			

		}

		 _pointsForExplosion.Add(Vector3.zero);

	}

	public Transform GetMainChild() {
		return __mainChild;
	}

	public ArrayList GetPointsForExplosion() {
		return _pointsForExplosion;
	}

	public void AddJoint(Joint2D __joint) {
		_jointReferecncesList.Add(__joint);
	}

	public virtual void Explode(GameObject __object) { }

    protected void RestoreIsKinematicOption(Rigidbody2D pRb) {
        if (pRb != null && !noNeedRestoreKinematicOption) {
            pRb.bodyType = storedIsKinematicOption ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic;
        }
    }

	public void DecreaseLive(int __decr) {
		// With 100 lives, hits of 40, 40 and 30 leave 60, 20 and -10. The third hit calls NoLives,
		// and later hits are ignored.
		if (_canDecreaseLives) {
			lives -= __decr;
			if (lives <= 0) {
				_canDecreaseLives = false;
				NoLives();
			} else {
				DecreaseLiveMovieClip();
			}
		}
	}

	public virtual void DecreaseLiveMovieClip() { }

	public virtual void NoLives() { }

	public virtual void DestroyMovieClipActor() { }

	public void DestroyJointsReferences() {
		Joint2D[] __ownJoints = GetComponents<Joint2D>();
		foreach (Joint2D __joint in __ownJoints) {
			Object.Destroy(__joint);
		}

		// These are joints on other objects, registered through AddJoint; the check skips any that
		// are already destroyed.
		foreach (Joint2D __joint in _jointReferecncesList) {
			if (__joint) {
				Object.Destroy(__joint);
			}
		}
	}

	public void DestroyMovieClip() {
		DestroyMovieClipActor();
		Object.Destroy(gameObject);
	}
}
