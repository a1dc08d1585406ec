using System;

namespace Lanviza.Common.Extensions
{
    public static class FunctionalExtensions
    {
        /// <summary>
        /// Applies f to the value, so a conversion can follow an expression without a variable.
        /// </summary>
        public static TOut Map<TIn, TOut>(this TIn value, Func<TIn, TOut> f) => f(value);

        /// <summary>
        /// The method a delegate calls and the object it calls it on (null for a static method).
        /// </summary>
        public static (string MethodName, object Target) GetMethodAndTarget(this Delegate action) =>
            (action.Method.Name, action.Target);
    }
}
