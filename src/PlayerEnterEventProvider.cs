/*
 * Turns Photon's player-entered and joined-room callbacks into UniRx streams on a singleton, so
 * subscribers get the entering Player, or a Unit, for each callback.
 */
using System;
using Photon.Pun;
using Photon.Realtime;
using UniRx;

public class PlayerEnterEventProvider:Singleton_PunCallBacks<PlayerEnterEventProvider>
{
    Subject<Player> onPlayerEnteredRoom_ = new Subject<Player>();
    public IObservable<Player> OnPlayerEnteredRoom_ => onPlayerEnteredRoom_;
    public override void OnPlayerEnteredRoom(Player player)
    {
        onPlayerEnteredRoom_.OnNext(player);
    }

    Subject<Unit> onJoinedRoom_ = new Subject<Unit>();
    public IObservable<Unit> OnJoinedRoom_ => onJoinedRoom_;

    public override void OnJoinedRoom()
    {
        onJoinedRoom_.OnNext(Unit.Default);
    }
    
}
