using UnityEngine;

public class MenuCharacterWheel : MonoBehaviour
{
    public MenuCharacterSelect parentObject;
    public Vector2 startPosition;
    public Vector2 distance;
    public float rotationOffset;
    [HideInInspector]
    public float rotation;
    SpriteRenderer spriteRenderer;
    // Start is called before the first frame update
    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        rotation += rotationOffset;
    }
    // Update is called once per frame
    void Update()
    {
        float size = 5.0f * FPStage.frameScale;
        // Places the sprite on an ellipse around startPosition, with z running from 10 at rotation
        // 0 down to 0 at 180 degrees.
        transform.position = new Vector3(startPosition.x + Mathf.Sin(Mathf.Deg2Rad * rotation) * distance.x, startPosition.y + Mathf.Cos(Mathf.Deg2Rad * rotation) * distance.y, Mathf.Cos(Mathf.Deg2Rad * rotation) * 5 + 5);
        float colorShades = transform.position.z;
        // Higher z darkens the sprite, blue less than red and green; at z 4, red and green are 0.4
        // and blue is 0.6.
        spriteRenderer.color = new Color((1 - colorShades * 0.15f), (1 - colorShades * 0.15f), (1 - colorShades * 0.1f), 1);
        // Eases toward character times 90 plus the offset, closing a fifth of the gap each frame
        // when frameScale is 1.
        rotation = (rotation * (size - 1.0f) + parentObject.character * 90 + rotationOffset) / size;
    }
}
