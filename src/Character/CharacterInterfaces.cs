using UnityEngine;

namespace Character
{
    //キャラクターを一マス動かす(id, 向き)
    public interface ICharacterPosMover
    {
        void moveMyCharacter(int id, Vector2Int diffPos);
    }

    //キャラクターの移動アニメーション
    public interface ICharacterMoveManager
    {
        void DoMoveCharacter(int id, Vector2 pos);
        void DoStayRushMove(int id, Vector2 vector);
        void DoMoveStepBom(int id, Vector2 pos);
    }

    //ゲーム終了時などのイベントのアニメーション
    public interface ICharacterEventMover
    {
        void DoMoveClose(int id);
    }

    //キャラクターの位置情報を持つもの
    public interface ICharacterPosInfoProvider
    {
    }
}
