/*
 * Holds one player's match data. Each constructor takes an ID and a name and asks the
 * PlayersManager for the lowest skin code that no one in its list holds yet. That code serves as
 * both the background colour and the character skin.
 */
using System.Linq;
using Photon.Realtime;
using UnityEngine;

namespace Realtime{
public class PlayerM
{
    PlayersManager playerMana;
    public int Id{get;private set;}
    public Player player{get;private set;}
    public Vector2Int StartPos {get;set;} = new Vector2Int(-1, -1);//手を選んだかの判定 (valueが-1,-1)なら選んでない
    public int[] selectedPos{get;set;}
    public int backColorCode{get;private set;}
    public int CharacterSkinId{get;private set;}
    public string nickName{get;private set;}
    public bool isMine{get;private set;}
    public int score {get; set;}

    public PlayerM(int ID,Player player, PlayersManager playerMana){
        this.Id = ID;
        this.player = player;
        this.nickName = player.NickName;
        this.playerMana = playerMana;
        int notUseCode = getNotUseSkinCode();
        backColorCode = notUseCode;
        CharacterSkinId = notUseCode;
        isMine = player.IsLocal;
    }

    /// <summary>
    /// Builds a player without a Photon Player, so player stays null and isMine comes from the
    /// argument.
    /// </summary>
    public PlayerM(int ID, string NickName,PlayersManager playerMana,bool isMine = false){
        this.Id = ID;
        this.nickName = NickName;
        this.playerMana = playerMana;
        int notUseCode = getNotUseSkinCode();
        Debug.Log($"skincode{notUseCode}id{Id}{NickName}");
        backColorCode = notUseCode;
        CharacterSkinId = notUseCode;
        this.isMine = isMine;
    }

    /// <summary>
    /// Scans codes 0 to skinNum - 1 and returns the first that no one in the list holds: with
    /// holders of 0 and 2 it returns 1; when all skinNum codes are taken it returns -1.
    /// </summary>
    int getNotUseSkinCode(){
        var nowPlayerList = playerMana.PlayerList.ToArray();
        for(int i = 0; i < StageParameter.skinNum ;i++){
            if(nowPlayerList.All(p => p.CharacterSkinId != i)){
                return i;
            }
        }
        return -1;
    }
}

}
