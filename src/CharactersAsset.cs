using UnityEngine;

//キャラクターの画像 (CharacterSkinId の順)
public class CharactersAsset : ScriptableObject
{
    public Sprite[] Characters;
}
