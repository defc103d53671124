/*
 * Exposes the game manager's speed as a Vector2 through a static Instance set in Awake.
 */
using UnityEngine;

public class TextureOffsetManager : MonoBehaviour
{
    public static TextureOffsetManager Instance;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
    }

    void Update()
    {
    }

    public Vector2 GetSpeed()
    {
        return GameManager.Instance.speed;
    }
}
