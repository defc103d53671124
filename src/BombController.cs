/*
 * Drives a bomb that slides from the z axis to a point distanceFromGround below along its up
 * direction. It then moves toward negative z scaled by game speed, spins, and orbits the z axis by
 * a curve of elapsed time. The first contact strips its colliders, shakes the camera, schedules
 * destruction after ten seconds and damages any player found under the hit object's root.
 */
using UnityEngine;
using GarbeLor;

public class BombController : MonoBehaviour
{
    public float distanceFromGround = 6;
    public float speed;

    public AnimationCurve fallCurve;

    float startTime;

    void Start()
    {
        startTime = Time.time;

        Vector3 target = transform.position - transform.up * distanceFromGround;

        GarbeLor.IEnumeratorTools.Timer(.5f, (timer) =>
        {
            transform.position = Vector3.Lerp(new Vector3(0, 0, transform.position.z),
                new Vector3(target.x, target.y, transform.position.z),
                fallCurve.Evaluate(timer));
        });
    }

    void Update()
    {
        transform.position += Vector3.back * Time.deltaTime * speed * GameManager.Instance.SpeedMultiplier;

        transform.Rotate(Vector3.up * 360 * Time.deltaTime, Space.Self);
        transform.RotateAround(Vector3.zero, Vector3.forward, GameManager.Instance.rotatingCurve.Evaluate((Time.time - startTime) / 100 * GameManager.Instance.SpeedMultiplier));
    }

    private void OnCollisionEnter(Collision other)
    {
        // Removing every collider first stops later contacts from reaching BombHit again.
        foreach (Collider c in GetComponents<Collider>())
            Destroy(c);

        CameraController.Instance.Shake(1.5f);
        Destroy(gameObject, 10);
        var player = other.transform.root.GetComponentInChildren<PlayerController>();
        if (player != null)
            player.BombHit(GameManager.Instance.phase == 1 ? 25 : GameManager.Instance.phase == 2 ? 50 : 75);
    }

    private void OnTriggerEnter(Collider other)
    {
        foreach (Collider c in GetComponents<Collider>())
            Destroy(c);

        CameraController.Instance.Shake(1.5f);
        Destroy(gameObject, 10);
        var player = other.transform.root.GetComponentInChildren<PlayerController>();
        if (player != null)
            player.BombHit(GameManager.Instance.phase == 1 ? 15 : GameManager.Instance.phase == 2 ? 25 : 35);


    }
}
