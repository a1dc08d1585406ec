/*
 * Reader-writer locks looked up by name, with helpers that run code under a named read or write
 * lock.
 */
using System;
using System.Threading;

namespace Lanviza.Common.Interfaces
{
    public interface INamedReaderWriterLocker
    {
        ReaderWriterLockSlim GetLock(string name);

        T RunWithReadLock<T>(string name, Func<T> func);

        void RunWithWriteLock(string name, Action action);
    }
}
