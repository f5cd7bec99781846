// Part of the Akavache stand-in: the result of an operation that already ran.
using System;
using System.Reactive.Disposables;

namespace Akavache
{
    /// <summary>
    /// Hands a finished result (a value or an error) to each subscriber inside Subscribe, so a
    /// subscriber without an error handler sees the error thrown from Subscribe itself.
    /// </summary>
    internal sealed class ImmediateObservable<T> : IObservable<T>
    {
        private readonly T value;
        private readonly Exception error;

        private ImmediateObservable(T value, Exception error)
        {
            this.value = value;
            this.error = error;
        }

        public static IObservable<T> Return(T value) => new ImmediateObservable<T>(value, null);

        public static IObservable<T> Throw(Exception error) => new ImmediateObservable<T>(default, error);

        /// <summary>
        /// Runs the operation now and wraps its outcome.
        /// </summary>
        public static IObservable<T> Run(Func<T> operation)
        {
            try
            {
                return Return(operation());
            }
            catch (Exception e)
            {
                return Throw(e);
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (error != null)
            {
                observer.OnError(error);
            }
            else
            {
                observer.OnNext(value);
                observer.OnCompleted();
            }

            return Disposable.Empty;
        }
    }
}
