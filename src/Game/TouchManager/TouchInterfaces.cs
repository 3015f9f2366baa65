using System;
using UnityEngine;

namespace Game.TouchManager
{
    //フリックの向き
    public interface IFrickDirectionProvider
    {
        IObservable<FrickInputProvider.FlickDirection> FrickDirectProvider { get; }
        Vector2Int FlickDirectionToVector2(FrickInputProvider.FlickDirection direction);
    }

    //タップしたマス
    public interface ITapposProvider
    {
        IObservable<Vector2Int> ScreenTapMassProvider { get; }
    }
}
