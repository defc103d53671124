using UnityEngine;

public class PlayerController : MonoBehaviour
{
    public static PlayerController Instance;

    public float horizontalInput;
    public static float interpulatedHorizontalInput;

    public bool isPlayerMoving;
    public bool invinsible;
    public float Health = 100;

    public float rotationSpeed = 180;
    // One model per phase.
    public GameObject[] characters;
    public GameObject[] shadows;

    Animator animator;
    bool isLeftButtonHeld, isRightButtonHeld;
    bool isDead;

    public string GetCurrentAnimationName
    {
        get { return animator.GetCurrentAnimatorClipInfo(0)[0].clip.name; }
    }

    private void Awake()
    {
        Instance = this;
        animator = GetComponentInChildren<Animator>();

        InputManager.OnSwipeCallback += InputManager_OnSwipeCallback;
    }

    private void Start()
    {
        GameUIManager.Instance.leftButton.onPointerDown.AddListener(() => isLeftButtonHeld = true);
        GameUIManager.Instance.leftButton.onPointerUp.AddListener(() => isLeftButtonHeld = false);
        GameUIManager.Instance.rightButton.onPointerDown.AddListener(() => isRightButtonHeld = true);
        GameUIManager.Instance.rightButton.onPointerUp.AddListener(() => isRightButtonHeld = false);

        GameManager.Instance.OnWatchedVideoToContinue += Instance_OnWatchedVideoToContinue;
        // The win raises phase 4: the last form stays on.
        GameManager.Instance.OnPhaseChange += (phase) => SwitchCharacter(Mathf.Min(phase, characters.Length));
    }

    private void OnDestroy()
    {
        // The event is static and outlives the scene that Restart reloads.
        InputManager.OnSwipeCallback -= InputManager_OnSwipeCallback;
    }

    private void Instance_OnWatchedVideoToContinue()
    {
        Health = 100;
        isDead = false;
        animator.Play("Run");
        // A catch during a fall skips the fall clip's ContinueMoving event; restart the run as after a fall.
        DemonController.Instance.StopGeneratingObstacles();
        GameManager.Instance.PlayerStandUp();
    }

    private void Update()
    {
        // Holding both directions cancels out to 0.
        horizontalInput = 0;
        if (isPlayerMoving)
        {
            if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow) || isLeftButtonHeld)
                horizontalInput -= 1;
            if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow) || isRightButtonHeld)
                horizontalInput += 1;
        }

        interpulatedHorizontalInput = Mathf.Lerp(interpulatedHorizontalInput, horizontalInput, Time.deltaTime * 10);
        // The runner circles the tube's axis.
        transform.RotateAround(Vector3.zero, Vector3.forward, interpulatedHorizontalInput * rotationSpeed * Time.deltaTime);

        // Touch mode never raises OnSwipeCallback, so the held swipe is read here.
        if (GameManager.IsTouch)
            InputManager_OnSwipeCallback(InputManager.CurrentSwipeDirection);
    }

    private void InputManager_OnSwipeCallback(SwipeDirection direction)
    {
        if (direction == SwipeDirection.Up)
            Jump();
        else if (direction == SwipeDirection.Down)
            Slide();
    }

    private void Jump()
    {
        if (isPlayerMoving && GetCurrentAnimationName == "Run")
            animator.Play("Jump");
    }

    private void Slide()
    {
        if (!isPlayerMoving)
            return;

        animator.Play("Slide");
        if (!CameraController.Instance.isAnimatingWallAbove)
            CameraController.Instance.StartAnimatingWallAbove();
    }

    public void BombHit(float damage)
    {
        if (invinsible)
            return;

        Health -= damage;
        GameUIManager.Instance.PlayerHurt();

        if (Health <= 0)
        {
            Die();
            return;
        }

        // The fall clip's ContinueMoving event stands the player up again.
        animator.Play(GetCurrentAnimationName == "Jump" || GetCurrentAnimationName == "Big Jump" ? "Jump Fall" : "Run Fall");
        GameManager.Instance.PlayerFall();
    }

    public void Die()
    {
        // AlienController calls this every frame while in contact.
        if (isDead)
            return;

        isDead = true;
        isPlayerMoving = false;
        GameUIManager.Instance.GameOver();
    }

    public void SwitchCharacter(int phase)
    {
        for (int i = 0; i < characters.Length; i++)
            characters[i].SetActive(i == phase - 1);
    }

    public void DisableShadows()
    {
        foreach (GameObject shadow in shadows)
            shadow.SetActive(false);
    }
}
