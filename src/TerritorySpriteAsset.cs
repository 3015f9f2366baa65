using UnityEngine;

//陣地の背景画像 (backColorCode の順)
public class TerritorySpriteAsset : ScriptableObject
{
    public Sprite[] sprites;
}
