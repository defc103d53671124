/*
 * Plays footstep dust and sounds, and passes other cues to the camera, game manager and audio
 * manager. CameraShake shakes the camera and then runs FootHit, so every shake also puts dust at a
 * foot.
 */
using System.Linq;
using UnityEngine;

public class AnimationEventHandler : MonoBehaviour
{
    public ParticleSystem leftFoot;
    public ParticleSystem rightFoot;

    public Vector3 footParticleOffset;

    public AudioClip footSound;
    public AudioClip jumpSound;
    public AudioClip landSound;

    int index;

    public void CameraShake(float value)
    {
        CameraController.Instance.Shake(value);

        FootHit(); 
    }
    public void FootHit()
    {
        // Sorting by height in this object's local space and taking the first picks the lower
        // foot, the one on the ground.
        var foot = new System.Collections.Generic.List<ParticleSystem> { leftFoot, rightFoot }.OrderBy(p => transform.InverseTransformPoint(p.transform.position).y).FirstOrDefault();

        index = index == 0 ? 1 : 0;

        foot.transform.forward = Vector3.back;
        foot.Play();

        var currentAnimation = PlayerController.Instance.GetCurrentAnimationName;

        if (currentAnimation == "Run" || currentAnimation == "Jump" || currentAnimation == "Big Jump")
        {
            // Pitch rises with the game phase: at phase 5 the factor is 1 + 5/5 = 2, so the random
            // range 0.6–0.9 becomes 1.2–1.8.
            GarbeLor.AudioManager.Play(footSound, new GarbeLor.AudioManager.AudioPlayOptions { pitch = UnityEngine.Random.Range(0.6f, 0.9f) * (1 + GameManager.Instance.phase / 5f) });
        }
    }

    public void ContinueMoving()
    {
        GameManager.Instance.PlayerStandUp();
    }

    public void PlayJumpSound()
    {
        GarbeLor.AudioManager.Play(jumpSound);
    }

    public void PlayLandSound()
    {
        GarbeLor.AudioManager.Play(landSound);
    }
}
