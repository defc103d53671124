/*
 * Scrolls the renderer's main texture, and its bump map when the material has one, by adding to an
 * offset each frame from a shared curve speed, per-axis scale and the game speed multiplier.
 */
using UnityEngine;

public class TextureOffsetMover : MonoBehaviour {
  private Material m_Material;
  public Vector2 scaleTilingSpeed;
  public Vector2 extraOffset;

  private Vector2 currentOffset;

  // Use this for initialization
  void Start () {
    m_Material = GetComponent<Renderer> ().material;
  }

  // Update is called once per frame
  void Update () {
    float gameSpeed = GameManager.Instance.SpeedMultiplier;
    float curveSpeedX = TextureOffsetManager.Instance.GetSpeed().x;
    float curveSpeedY = TextureOffsetManager.Instance.GetSpeed().y;

    // Example: curve speed 2, scale 0.5, game speed 1 and a 0.02 s frame add 0.02 on that axis.
    currentOffset = currentOffset + new Vector2(curveSpeedX * Time.deltaTime * scaleTilingSpeed.x * gameSpeed, curveSpeedY * Time.deltaTime * scaleTilingSpeed.y * gameSpeed);
    m_Material.SetTextureOffset ("_MainTex", currentOffset + extraOffset);

    if ( m_Material.HasProperty("_BumpMap") )
    {
      m_Material.SetTextureOffset ("_BumpMap", currentOffset + extraOffset);
    }
  }
}
