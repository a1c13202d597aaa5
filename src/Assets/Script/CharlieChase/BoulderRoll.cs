using UnityEngine;

public class BoulderRoll : MonoBehaviour
{
    public bool rolling = false;
    public float boulderSpeed = 5.0f;

	void Update ()
    {
        if (rolling == true)
        {
            if (audio.isPlaying == false)
            {
                audio.Play();
            }

            // Apply force to boulder if it's in motion.
            Vector3 boulderVelocity = rigidbody.velocity;
            boulderVelocity.x = boulderSpeed;
            rigidbody.velocity = boulderVelocity;
        }
	}

    void OnTriggerEnter(Collider otherCollider)
    {
        if (otherCollider.gameObject.layer == LayerMask.NameToLayer("CharlieTrigger"))
        {
            // If player is overtaking boulder, remove boulder roll.
            rolling = false;
            audio.Stop();
        }
    }
}
