using System;

namespace GalbeNex
{
    partial class DelegateScheduler
    {
        /// <summary>
        /// Calls func; when it throws TException, runs retryMethod and calls func again, at most
        /// maxAttempts times (0 or no retryMethod: a single call). Nothing is thrown: the last
        /// exception, or null on success, is handed back in executeException.
        /// </summary>
        public static void TryExecute<T, TException>(Func<T> func, Action retryMethod, int maxAttempts, out T result, out Exception executeException) where TException : Exception
        {
            result = default(T);
            executeException = null;
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    result = func();
                    executeException = null;
                    return;
                }
                catch (TException e)
                {
                    executeException = e;
                    if (retryMethod == null || attempt >= maxAttempts)
                    {
                        return;
                    }
                    _logger.Info("Retrying after " + typeof(TException).Name);
                    retryMethod();
                }
                catch (Exception e)
                {
                    executeException = e;
                    return;
                }
            }
        }

        public static void TryExecute<TException>(Action func, Action retryMethod, int maxAttempts, out Exception executeException) where TException : Exception
        {
            object result;
            TryExecute<object, TException>(() => { func(); return null; }, retryMethod, maxAttempts, out result, out executeException);
        }
    }
}
