/*
 * Generic delegate-backed IObserver used by RegionManager to subscribe to property changes; errors
 * and completion are ignored.
 */
using System;

namespace Prism.Navigation.Regions
{
    internal sealed class AnonymousObserver<T> : IObserver<T>
    {
        private readonly Action<T> _onNext;

        public AnonymousObserver(Action<T> onNext)
        {
            _onNext = onNext;
        }

        public void OnNext(T value) => _onNext(value);

        public void OnError(Exception error) { }

        public void OnCompleted() { }
    }
}
