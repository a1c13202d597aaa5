/*
 * Moves a launched projectile over a fixed flight time and adds a sideways sine wobble that fades
 * to nothing by the end of the flight. Launch chooses between following the target's position and
 * flying straight along the launch velocity, and it picks random wobble frequencies. FixedUpdate
 * then moves the rigidbody on each physics step and can detonate the rocket once the flight time
 * has passed.
 */
using UnityEngine;

public class Rocket : Ballistic {
	
	public bool explodeOnTarget;
	public float maxFlightCrazyness = 10f;
	public float minFlightCrazyness = 5f;
    public float CrazynessAmplitudeX = 1f;
    public float CrazynessAmplitudeY = 1f;
    
    private bool seeking = false;
    private bool predictPositionOnShoot = false;
    private float yNoise = 1;
    private float xNoise = 1;
	private Vector3 lastKnownShootablePosition = Vector3.zero;

    protected override void LaunchSpecific( Vector3 target , int newSprayId , PlayerGun.WeaponType newWeaponType ) 
	{
		collider.enabled = true;

		if( shootableTarget != null ) {
			seeking = shootableTarget.seekable;
			predictPositionOnShoot = shootableTarget.predictPositionOnShoot;
		} else {
			predictPositionOnShoot = false;
			seeking = false;
		}

		UpdateSeekableVariables();
        // Each noise value is the number of half sine cycles over the flight, and it is scaled by
        // flight time. For example, with flightTime 2 and crazyness between 5 and 10, the value
        // falls in 10..20 and may then be negated.
        yNoise = Mathf.Lerp(minFlightCrazyness * flightTime, maxFlightCrazyness * flightTime, Random.value);
        xNoise = Mathf.Lerp(minFlightCrazyness * flightTime, maxFlightCrazyness * flightTime, Random.value);
        if(Random.value > 0.5) 
			yNoise = -yNoise;
        if(Random.value > 0.5) 
			xNoise = -xNoise;
	}
    
    private void UpdateSeekableVariables() 
	{
		if( shootableTarget == null ) {
			return;
		}

		lastKnownShootablePosition = shootableTarget.transform.position;
    }
    
    private void FixedUpdate() 
	{
        if(launched) {
            UpdateSeekableVariables();
            // The rocket switches to the full collision layer once it is within the buffer time of
            // landing, and the flag makes sure the switch happens only once.
            if( fullCollisionOn == false && launchTime + flightTime - fullCollisionBufferTime < Time.time ) {
				gameObject.layer = fullCollisionLayer;
                fullCollisionOn = true;
            }

            float t = Time.time-launchTime;
            float amt = t / flightTime;
            Vector3 crazyness = new Vector3(Mathf.Sin(amt * Mathf.PI * xNoise)*CrazynessAmplitudeX, Mathf.Sin(amt * Mathf.PI * yNoise)*CrazynessAmplitudeY);
            if(seeking) {
                // Lerping toward the target's latest position tracks a moving target. The wobble
                // weight Abs(amt-1) falls from 1 at launch to 0 at amt 1; at amt 0.75, a quarter
                // of the wobble remains.
                rigidbody.MovePosition(Vector3.Lerp(launchPosition, lastKnownShootablePosition, amt) + Vector3.Lerp(Vector3.zero, crazyness, Mathf.Abs(amt-1)));
            } else {
                // Without seeking, the rocket flies a straight line from the launch position at
                // the launch velocity.
                rigidbody.MovePosition(launchPosition + velocity * t + Vector3.Lerp(Vector3.zero, crazyness, Mathf.Abs(amt-1)));
            }
				if( explodeOnTarget || seeking || predictPositionOnShoot ) {
					// The rocket explodes on the first physics step after the flight time ends.
					// Seeking and predicting rockets snap to the target's last known position
					// before they explode.
					if( amt >= 1 ) {
						collider.enabled = false;	// Prevent any possible other hitting while this explsion is going off (which it never would have anyway, but hey) :)

						if( seeking || predictPositionOnShoot ) {
							transform.position = lastKnownShootablePosition;
						}

						Explosion explosion = Explode();
						explosion.InitiateExplosion( 0 );
					}
				}
        }
    }
}
