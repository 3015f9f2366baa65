using System;
using UniRx;

namespace Game.Finish
{
    //ゲーム終了の通知
    public interface IFinishEventProvider
    {
        IObservable<Unit> GameFinishEvent { get; }
        //終了までの秒数
        IObservable<float> AfterFewSecondsFinish { get; }
        bool GameFinished { get; }
    }
}
