/*
 * Gives API service subclasses a shared Polly retry policy for network calls. DefaultPolicy
 * retries up to two more times, two seconds apart, and only when IsNetworkException classes the
 * failure as network-related; other exceptions propagate at once. The With* helpers return a
 * deferred function, while the TaskWith* helpers run the call immediately. Both kinds end in
 * Execute.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using BrasaBex.Extensions;
using Polly;
using Polly.Retry;

namespace BrasaBex.Services
{
    public abstract class BaseApiService
    {
        private const int AdditionalRetriesCount = 2;

        private static readonly TimeSpan DefaultRequestDelay = TimeSpan.FromSeconds(2);

        /// <summary>
        /// Example: a call that throws SocketException three times runs three times in total,
        /// waiting 2 s before each retry, and the third exception is then rethrown.
        /// </summary>
        protected static readonly AsyncRetryPolicy DefaultPolicy = Policy
            .Handle<Exception>(IsNetworkException)
            .WaitAndRetryAsync(AdditionalRetriesCount, (i) => DefaultRequestDelay);

        protected Func<Task<T>> WithDefaultPolicy<T>(Func<Task<T>> func)
        {
            return WithPolicy(func, DefaultPolicy);
        }

        /// <summary>
        /// Returns a delegate instead of running the call now, so each invocation of the result
        /// starts a fresh policy execution with its own retry count.
        /// </summary>
        protected Func<Task<T>> WithPolicy<T>(Func<Task<T>> func, AsyncRetryPolicy policy)
        {
            return () => Execute(func, policy);
        }

        protected Task<T> TaskWithDefaultPolicy<T>(Func<Task<T>> func)
        {
            return Execute(func, DefaultPolicy);
        }

        protected Task TaskWithDefaultPolicy(Func<Task> func)
        {
            return Execute(func, DefaultPolicy);
        }

        /// <summary>
        /// With a null policy, func runs once and is not retried.
        /// </summary>
        protected async Task<T> Execute<T>(Func<Task<T>> func, AsyncRetryPolicy? policy = null)
        {
            if (policy is object)
            {
                return await policy.ExecuteAsync(func);
            }

            return await func.Invoke();
        }

        protected async Task Execute(Func<Task> func, AsyncRetryPolicy? policy = null)
        {
            if (policy is object)
            {
                await policy.ExecuteAsync(func);
                return;
            }

            await func.Invoke();
        }

        private static bool IsJavaUnknownHostException(Exception exception)
        {
            // Compares the runtime type name as a string, so the check needs no compile-time
            // reference to the Java exception type and returns false for a null exception.
            return exception?.GetType().ToString() == "Java.Net.UnknownHostException";
        }

        /// <summary>
        /// Counts a cancellation whose own token was not cancelled as a network failure, such as a
        /// timeout raised inside the call. A cancellation the caller requested is not retried.
        /// </summary>
        private static bool IsCancelledWithoutCancellationRequest(Exception exception)
        {
            if (exception is OperationCanceledException cancelationException)
            {
                return !cancelationException.CancellationToken.IsCancellationRequested;
            }

            return false;
        }

        private static bool IsNetworkException(Exception exception)
        {
            return exception.IsExceptionOfType<WebException>()
                || exception.IsExceptionOfType<SocketException>()
                || IsJavaUnknownHostException(exception)
                || IsCancelledWithoutCancellationRequest(exception);
        }
    }
}
