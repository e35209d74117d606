using UnityEngine;

//idle flutter of a tile's animated decoration (the butterfly on its cell): while enabled it bobs above and below the tile;
//disabled (the butterfly takes off) it rests on the tile
public class Animated : MonoBehaviour
{
    public float height = 0.05f;
    public float speed = 5f;

    private float timer;

    private void OnEnable()
    {
        timer = 0f;
    }

    private void Update()
    {
        timer += Time.deltaTime;
        transform.position = transform.parent.position + Vector3.up * Mathf.Sin(timer * speed) * height;
    }

    private void OnDisable()
    {
        transform.position = transform.parent.position;
    }
}
