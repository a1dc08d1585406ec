/*
 * Holds a current value with an undo stack and a redo stack, and moves values between them. Init
 * must run before Record, Undo or Redo, which throw otherwise, and Clear returns to that
 * uninitialized state. Each change holds a one-slot semaphore, so concurrent calls apply one after
 * another.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Lanviza.Common.Utils
{
    public class UndoRedo<T>
    {
        public T Current { get; private set; }
        
        readonly SemaphoreSlim _mutex = new SemaphoreSlim(1, 1);
        readonly Stack<T> _undo = new Stack<T>();
        readonly Stack<T> _redo = new Stack<T>();

        bool _isInitialized;

        public async Task Init(T initialState)
        {
            // ConfigureAwait(false) lets the rest of the method continue on any thread; the state
            // is guarded by the semaphore rather than by a particular thread.
            await _mutex.WaitAsync().ConfigureAwait(false);
            try
            {
                Current = initialState;
                _undo.Clear();
                _redo.Clear();
                _isInitialized = true;
            }
            finally
            {
                _mutex.Release();
            }
        }

        public async Task Record(T state)
        {
            if (!_isInitialized)
            {
                throw new InvalidOperationException("UndoRedo is not initialized.");
            }
            
            await _mutex.WaitAsync().ConfigureAwait(false);
            try
            {
                // Recording branches the history: the previous value becomes undoable and any redo
                // entries are discarded.
                _undo.Push(Current);
                Current = state;
                _redo.Clear();
            }
            finally
            {
                _mutex.Release();
            }
        }

        public bool CanUndo() => _undo.Count != 0;

        /// <summary>
        /// Callers check CanUndo first, since Stack.Pop throws on an empty stack. For example,
        /// after Init(a), Record(b) and Record(c), Undo returns b with c on the redo stack, and
        /// Redo then returns c again.
        /// </summary>
        public async Task<T> Undo()
        {
            if (!_isInitialized)
            {
                throw new InvalidOperationException("UndoRedo is not initialized.");
            }

            await _mutex.WaitAsync().ConfigureAwait(false);
            try
            {
                _redo.Push(Current);
                Current = _undo.Pop();
                return Current;
            }
            finally
            {
                _mutex.Release();
            }
        }

        public bool CanRedo() => _redo.Count != 0;

        /// <summary>
        /// Mirror of Undo; callers check CanRedo first, since an empty redo stack makes Pop throw.
        /// </summary>
        public async Task<T> Redo()
        {
            if (!_isInitialized)
            {
                throw new InvalidOperationException("UndoRedo is not initialized.");
            }

            await _mutex.WaitAsync().ConfigureAwait(false);
            try
            {
                _undo.Push(Current);
                Current = _redo.Pop();
                return Current;
            }
            finally
            {
                _mutex.Release();
            }
        }

        public async Task Clear()
        {
            await _mutex.WaitAsync().ConfigureAwait(false);
            try
            {
                // Resets Current to the default for T and drops both histories.
                Current = default(T);
                _undo.Clear();
                _redo.Clear();
                _isInitialized = false;
            }
            finally
            {
                _mutex.Release();
            }
        }
    }
}
