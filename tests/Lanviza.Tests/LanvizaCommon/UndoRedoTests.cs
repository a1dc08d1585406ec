/*
 * Checks the undo and redo history kept by UndoRedo<T>, and its refusal of every change after
 * Clear until Init is called again.
 */
using System;
using System.Threading.Tasks;
using Lanviza.Common.Utils;
using Xunit;

namespace Lanviza.Tests.LanvizaCommon
{
    public class UndoRedoTests
    {
        [Fact]
        public async Task UndoAndRedoWalkTheRecordedStates()
        {
            var history = new UndoRedo<int>();
            await history.Init(1);
            await history.Record(2);
            await history.Record(3);

            // After recording 1, 2 and 3: undo gives 2, then 1. At the initial state, CanUndo is
            // false. Redo gives 2 again. Recording 4 discards 3, so CanRedo is false and undo
            // returns to 2.
            Assert.Equal(2, await history.Undo());
            Assert.Equal(1, await history.Undo());
            Assert.False(history.CanUndo());
            Assert.Equal(2, await history.Redo());

            await history.Record(4);
            Assert.False(history.CanRedo());
            Assert.Equal(2, await history.Undo());
        }

        [Fact]
        public async Task UninitializedHistoryRefusesChanges()
        {
            var history = new UndoRedo<int>();
            await history.Init(1);
            // Clear leaves the history uninitialized, so Record, Undo and Redo all throw
            // InvalidOperationException.
            await history.Clear();

            await Assert.ThrowsAsync<InvalidOperationException>(() => history.Record(2));
            await Assert.ThrowsAsync<InvalidOperationException>(() => history.Undo());
            await Assert.ThrowsAsync<InvalidOperationException>(() => history.Redo());
        }
    }
}
