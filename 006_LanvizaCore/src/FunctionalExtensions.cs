/*
 * Two wrappers that turn any exception from a delegate into a fallback value. SafeMap also hands
 * the exception to an optional callback first, and an exception thrown by that callback is not
 * caught.
 */
using System;

namespace Lanviza.Core
{
    public static class FunctionalExtensions
    {
        public static T Safe<T>(Func<T> action, T failed = default)
        {
            try
            {
                return action();
            }
            catch
            {
                return failed;
            }
        }

        public static B SafeMap<A, B>(this A input, Func<A, B> map, B failed = default, Action<Exception> onError = null)
        {
            try
            {
                return map(input);
            }
            catch (Exception exception)
            {
                onError?.Invoke(exception);
                return failed;
            }
        }
    }
}
