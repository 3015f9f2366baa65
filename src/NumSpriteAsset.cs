using UnityEngine;

//マスの数字の画像 (1 が 0 番目)
public class NumSpriteAsset : ScriptableObject
{
    public Sprite[] numSprite;
}
