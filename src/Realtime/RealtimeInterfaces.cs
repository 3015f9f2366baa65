/*
 * Declares the contracts between the realtime game's components: sending the cell a character hit,
 * the add-bomb skill's state (events, gauge rate and readiness), the choice of cells for added
 * bombs, the local view of thrown bombs, and a skill range radius computed from a Vector2
 * argument.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Realtime
{
    //キャラクターがぶつかったマスを送る
    public interface ISendTapPosition
    {
        void SendPos(int id, Vector2Int pos);
    }
}

namespace Realtime.AddBom
{
    //スキル(爆弾追加)の状態
    public interface ISkillStatusProvider
    {
        IObservable<Vector2Int> DoAddBomEvent { get; }
        IObservable<float> SkillGageRateProvider { get; }
        bool canUseSkill { get; }
    }

    //爆弾を追加するマスを決める
    public interface IAddBomPosesProvider
    {
        List<Vector2Int> GetAddBomPos(Vector2Int diffPos);
    }

    //自分が投げた爆弾の見た目
    public interface IThrowAddBomLocalViewer
    {
        void AddBomView(Vector2Int[] bomPoses);
    }
}

namespace Realtime.Skill
{
    //スキルの範囲の半径
    public interface ISkillrangeRadiusNumProvider
    {
        float getSkillRangeRadius(Vector2 diffPos);
    }
}
