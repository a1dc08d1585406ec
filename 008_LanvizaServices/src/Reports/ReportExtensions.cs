using System;

namespace Lanviza.Services.Reports
{
    public static class ReportExtensions
    {
        /// <summary>
        /// Runs the action on the object and returns the same object, so a call can sit inside an
        /// expression.
        /// </summary>
        public static T Apply<T>(this T obj, Action<T> action)
        {
            action(obj);
            return obj;
        }
    }
}
