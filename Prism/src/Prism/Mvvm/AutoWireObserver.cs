/*
 * Adapts a delegate to IObserver so ViewModelLocator can subscribe to changes of a bool Avalonia
 * property. Each change is forwarded to the delegate, and errors and completion are ignored.
 */
using System;
using Avalonia;

namespace Prism.Mvvm
{
    internal sealed class AutoWireObserver : IObserver<AvaloniaPropertyChangedEventArgs<bool>>
    {
        private readonly Action<AvaloniaPropertyChangedEventArgs<bool>> _onNext;

        public AutoWireObserver(Action<AvaloniaPropertyChangedEventArgs<bool>> onNext)
        {
            _onNext = onNext;
        }

        public void OnNext(AvaloniaPropertyChangedEventArgs<bool> value) => _onNext(value);

        public void OnError(Exception error) { }

        public void OnCompleted() { }
    }
}
