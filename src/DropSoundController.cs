/*
 * Plays a random drop clip when a 2D collision is faster than minimumSoundVelocity, with its
 * volume scaled by the impact speed up to the AudioSource's starting volume. The canDropSound gate
 * is reopened by Invoke after pauseBetweenSound, so the sounds are spaced out. With
 * preventArrangeSound set, the gate first opens after 1.5 seconds, so contacts before then make no
 * sound.
 */
using UnityEngine;

public class DropSoundController : MonoBehaviour
{
    public AudioSource dropAS;
    public float minimumSoundVelocity = 0.3f;
    public float pauseBetweenSound = 0.1f;
    public AudioClip[] dropSounds;
    public float maximumSoundVelocity = 12f;
    private float maximumVolume;
    private bool canDropSound = false;
    public bool preventArrangeSound = true; 
    public bool dropSoundEnabled = true;

    void Start()
    {
        // Read before any play changes the volume, so it stays the upper limit.
        maximumVolume = dropAS.volume;
        Invoke("CanDropSoundInvoke", preventArrangeSound ? 1.5f : pauseBetweenSound);
    }


    void OnCollisionEnter2D(Collision2D pCollision)
    {
        if (dropAS.enabled && dropSoundEnabled && canDropSound)
        {
            if (pCollision.relativeVelocity.magnitude > minimumSoundVelocity)
            {                
                dropAS.clip = dropSounds[UnityEngine.Random.Range(0, dropSounds.Length)];
                // Example: maximum volume 1, speed 6 and maximum speed 12 give volume 0.5; speeds
                // above the maximum are clamped to the maximum volume.
                float __volume = maximumVolume * pCollision.relativeVelocity.magnitude / maximumSoundVelocity;                
                dropAS.volume = Mathf.Clamp(__volume, 0, maximumVolume);
                dropAS.Play();
                // Closing the gate right after playing stops a burst of contacts from restarting
                // the clip.
                canDropSound = false;
                Invoke("CanDropSoundInvoke", pauseBetweenSound);
            }
        }
    }

    void CanDropSoundInvoke()
    {
        canDropSound = true;
    }
}
