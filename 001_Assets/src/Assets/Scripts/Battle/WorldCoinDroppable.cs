using UnityEngine;

class WorldCoinDroppable : MonoBehaviour
{
	// drop properties
	public float coinRadius = 1.0f;
	public float speed = 1.0f;

	public void MoveToUIPosition(Vector3 position, uint addGoldAmount, Camera battleCam, GameObject centerAnchor, Rect uiRect)
	{
		// grab the screen positions of the coin sprite. This is all in screen percentages for resolution differences
		var coinCenterVPPosition = battleCam.WorldToViewportPoint(transform.position);
		var dropRadiusForId = coinRadius * transform.localScale.x;
		var coinLeftVPPosition = battleCam.WorldToViewportPoint(transform.position + dropRadiusForId * transform.right);
		var coinRightVPPosition = battleCam.WorldToViewportPoint(transform.position - dropRadiusForId * transform.right);
		var viewportRadiusLocalForId = (coinRightVPPosition.x - coinLeftVPPosition.x);

		if( centerAnchor != null )
		{
			// parent the coin to the UI centerAnchor and reposition the local transform appropriately for screen ratio's
			transform.parent = centerAnchor.transform;
			transform.localPosition = new Vector3( ( ( coinCenterVPPosition.x * 2.0f ) * uiRect.width) - uiRect.width, ( ( coinCenterVPPosition.y * 2.0f ) * uiRect.height) - uiRect.height, 0 );
			transform.localScale = new Vector3( viewportRadiusLocalForId * uiRect.width, viewportRadiusLocalForId * uiRect.width, viewportRadiusLocalForId * uiRect.width );
			gameObject.layer = 10; // move to the UI layer
			FaceCamera faceCamera = gameObject.GetComponent<FaceCamera>();
			if( faceCamera != null )
			{ 
				faceCamera.enabled = false;
			}
			transform.rotation = Quaternion.identity; // reset the rotation - just to be safe
		}

		// start the movement to the coins location
		MoveTo( position );
	}

	void MoveTo( Vector3 to )
	{
		var tweens = gameObject.GetComponent<TweenPosition>();
		if( tweens != null )
		{
			// set up the tween pos
			TweenPosition tween = tweens;
			tween.from = transform.localPosition;
			tween.to = to;
			// Compute the animation duration using constant velocity
			var to_go = to - transform.localPosition;
			var mag = to_go.magnitude;
			var duration = mag/speed;
			tween.duration = duration;
			tween.enabled = true;
			// Play forward
			tween.PlayForward();
		}
	}

	public void MovementFinished()
	{
		SpriteRenderer sr = gameObject.GetComponent<SpriteRenderer>();
		if( sr != null )
		{
			// disable the sprite renderer
			sr.enabled = false;
		}

		ParticleSystem ps = gameObject.GetComponentInChildren<ParticleSystem>();
		if( ps != null )
		{
			// start the coin particle effect
			ps.gameObject.layer = 10; // move the particle onto the ui layer. do this because we can't set the material to a UI material
			ps.Play();
		}

		// remove the coin once the particle systems have finished
		Utils.InvokeWhenParticleSystemsAreFinished(this, DestroyCoin, false);
	}

	public void DestroyCoin()
	{
		// remove the coin here
		Destroy( gameObject );
	}
}
