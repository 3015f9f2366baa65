// Stand-in for UniRx's Unit (UniRx not available here): the "no value" value that Subject<Unit> carries.
using System;

namespace UniRx
{
    public readonly struct Unit : IEquatable<Unit>
    {
        public static readonly Unit Default = default;
        public bool Equals(Unit other) => true;
        public override bool Equals(object obj) => obj is Unit;
        public override int GetHashCode() => 0;
        public override string ToString() => "()";
    }
}
