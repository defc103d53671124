using UnityEngine;
using GarbeLor;

public class PowerupController : MonoBehaviour
{
    // Powerup IDs: 0 slow motion, 1 shield, 2 health.
    public int powerupID;
    public float distanceFromGround = 6;
    public float speed;
    public float effectDuration = 5;

    void Start()
    {
        // Spawned on the track axis, so it drops to the ground along its own down axis.
        transform.position -= transform.up * distanceFromGround;
    }

    void Update()
    {
        transform.position += Vector3.back * Time.deltaTime * speed * GameManager.Instance.SpeedMultiplier;
    }

    private void OnTriggerEnter(Collider other)
    {
        var player = other.transform.root.GetComponentInChildren<PlayerController>();
        if (player == null)
            return;

        switch (powerupID)
        {
            case 0:
                GameUIManager.Instance.ToggleSlowMotion(true);
                break;
            case 1:
                GameUIManager.Instance.ToggleShield(true);
                player.invinsible = true;
                // This object is destroyed below, so the shield is ended from IEnumeratorTools.
                IEnumeratorTools.DelayedCall(() =>
                {
                    player.invinsible = false;
                    GameUIManager.Instance.ToggleShield(false);
                }, new WaitForSeconds(effectDuration));
                break;
            case 2:
                GameUIManager.Instance.PickupHealth();
                player.Health = 100;
                break;
        }

        Destroy(gameObject);
    }
}
