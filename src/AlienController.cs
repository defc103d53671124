/*
 * Makes the alien chase the player along z. It eases toward its start z plus a temporary offset
 * that decays by one unit per second. The offset grows while the player is stopped in a fall
 * animation. The negated z is published in the static distanceToPlayer, and crossing z -3 while
 * the game runs kills the player.
 */
using UnityEngine;
using GarbeLor;
using Debug = UnityEngine.Debug;

public class AlienController : MonoBehaviour
{
    public GameObject model;

    float startZ;
    float extraOffset;

    public float fallExtraSpeed = 15;

    public static float distanceToPlayer;

    void Start()
    {
        AssignReferences();
        Initialize();

        GameManager.Instance.OnWatchedVideoToContinue += Instance_OnWatchedVideoToContinue;
    }

    private void Instance_OnWatchedVideoToContinue()
    {
        extraOffset = 0;
        transform.position = new Vector3(transform.position.x, transform.position.y, startZ);
    }

    void AssignReferences()
    {
        startZ = transform.position.z;
        // Starts at z -4, below the -3 kill threshold checked in Update, and eases toward startZ
        // from there.
        transform.position = new Vector3(transform.position.x, transform.position.y, -4);

        GetComponentInChildren<Animator>().speed = UnityEngine.Random.Range(.25f, .5f);
    }
    void Initialize()
    {
        model.SetActive(false);
        GarbeLor.IEnumeratorTools.DelayedCall(() =>
        {
            model.SetActive(true);
        }, new WaitForSeconds(6));
    }

    private void Update()
    {
        extraOffset = Mathf.MoveTowards(extraOffset, 0, Time.deltaTime);

        transform.position = Vector3.Lerp(transform.position, Vector3.MoveTowards(transform.position, new Vector3(transform.position.x, transform.position.y, startZ + extraOffset), 50), Time.deltaTime * 5);
        distanceToPlayer = -transform.position.z;

        if (!PlayerController.Instance.isPlayerMoving)
        { 
            // With the default fallExtraSpeed of 15 and the decay above, the offset grows by a net
            // 14 per second while falling.
            if (PlayerController.Instance.GetCurrentAnimationName == "Jump Fall" || PlayerController.Instance.GetCurrentAnimationName == "Run Fall")
                extraOffset += Time.deltaTime * fallExtraSpeed;
        }

        if(transform.position.z > -3 && GameManager.Instance.isGameRunning)
        PlayerController.Instance.Die();
    }
}
