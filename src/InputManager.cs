/*
 * Turns player input into four swipe directions. With touch, the drag from the press point to the
 * current pointer sets CurrentSwipeDirection on every frame the button is held, and release resets
 * it to Null. With keys, arrows and WASD raise OnSwipeCallback once per press.
 */
using System;
using UnityEngine;

public class InputManager : MonoBehaviour
{
    public static event Action<SwipeDirection> OnSwipeCallback;

    public static SwipeDirection CurrentSwipeDirection;
    public static InputManager Instance;

    Vector2 swipeStartPoint;

    void Awake()
    {
        Instance = this;
    }

    void Update()
    {
        if (GameManager.IsTouch)
        {
            // Frames with more than one touch are skipped entirely.
            if (Input.touchCount > 1)
                return;

            if (Input.GetMouseButtonDown(0))
                swipeStartPoint = Input.mousePosition;

            if (Input.GetMouseButton(0))
                CurrentSwipeDirection = GetSwipeDirection(swipeStartPoint, Input.mousePosition);

            if (Input.GetMouseButtonUp(0))
                CurrentSwipeDirection = SwipeDirection.Null;
        }
        else
        {
            if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.W))
                OnSwipeCallback?.Invoke(SwipeDirection.Up);

            if (Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.S))
                OnSwipeCallback?.Invoke(SwipeDirection.Down);

            if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.A))
                OnSwipeCallback?.Invoke(SwipeDirection.Left);

            if (Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.D))
                OnSwipeCallback?.Invoke(SwipeDirection.Right);
        }
    }

    public static SwipeDirection GetSwipeDirection(Vector2 startPoint, Vector2 endPoint)
    {
        Vector2 difference = endPoint - startPoint;
        Vector2 normDifference = difference.normalized;

        // Drags no longer than a tenth of the screen width, for example 108 pixels at 1080 wide,
        // give Null. Past that, a unit vector with |x| ≤ 0.5 has |y| ≥ 0.87, so a direction is
        // always returned, with horizontal checked first.
        if (difference.magnitude > Screen.width / 10)
        {
            if (normDifference.x > 0.5F)
                return SwipeDirection.Right;
            else if (normDifference.x < -0.5F)
                return SwipeDirection.Left;
            else if (normDifference.y > 0.5F)
                return SwipeDirection.Up;
            else if (normDifference.y < -0.5F)
                return SwipeDirection.Down;
        }

        return SwipeDirection.Null;
    }
}
