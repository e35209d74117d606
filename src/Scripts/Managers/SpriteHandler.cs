/*
 * Serializable records pairing a sprite with a tile type and color; only the first also carries a
 * probability.
 */
using UnityEngine;

[System.Serializable]
public class SpriteType
{
    public Sprite sprite;
    public TileType type;
    public TileColor color;
    public float probability;
}
[System.Serializable]
public class GlowSpriteType
{
    public Sprite sprite;
    public TileType type;
    public TileColor color;
}
