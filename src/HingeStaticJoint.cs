/*
 * Marker that welds the two colliders found at its position with a FixedJoint2D, then destroys
 * itself. Unlike the hinge marker, it counts raw colliders, triggers and duplicates included.
 */
using UnityEngine;


public class HingeStaticJoint : MonoBehaviour
{
	void Start()
	{
		LayerMask Mask = 1 << LayerMask.NameToLayer("SawTrigger");
		Mask = ~Mask;
		Collider2D[] _triggersFon = Physics2D.OverlapPointAll(transform.position, Mask);

		// Exactly two colliders are required; any other count skips the joint.
		if (_triggersFon.Length == 2)
		{
			// A body without a Rigidbody2D gets a kinematic one, which GetComponent then returns
			// when the joint is wired below.
			if (_triggersFon[0].GetComponent<Rigidbody2D>() == null)
			{
				Rigidbody2D body = _triggersFon[0].gameObject.AddComponent<Rigidbody2D>();
				_triggersFon[0].gameObject.GetComponent<BaseActor>().noNeedRestoreKinematicOption = true;
				body.bodyType = RigidbodyType2D.Kinematic;
			}
			if (_triggersFon[1].GetComponent<Rigidbody2D>() == null)
			{
				Rigidbody2D body = _triggersFon[1].gameObject.AddComponent<Rigidbody2D>();
				_triggersFon[1].gameObject.GetComponent<BaseActor>().noNeedRestoreKinematicOption = true;
				body.bodyType = RigidbodyType2D.Kinematic;
			}
			FixedJoint2D joint = _triggersFon[0].gameObject.AddComponent<FixedJoint2D>();

			joint.connectedBody = _triggersFon[1].GetComponent<Rigidbody2D>();
			_triggersFon[1].GetComponent<BaseActor>().AddJoint(joint);

			// Anchors are the marker's world position in each body's local space, so the pair
			// stays fixed where they overlap.
			joint.anchor = _triggersFon[0].GetComponent<Rigidbody2D>().transform.InverseTransformPoint(this.transform.position);
			joint.connectedAnchor = _triggersFon[1].GetComponent<Rigidbody2D>().transform.InverseTransformPoint(this.transform.position);
			joint.autoConfigureConnectedAnchor = false;
		}

		Destroy(this.gameObject);
	}
}
