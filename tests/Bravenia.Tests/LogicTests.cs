/*
 * Tests UndoRedo, which holds DirectCmd objects that wrap an IOperator. RecordingOperator writes
 * each Do and Undo call into a shared list, so the tests can assert both the calls and their
 * order. Record follows the editor's order: it clears the redo steps and then adds the command. As
 * the assertions show, Undo and Do return how many steps are still left in that direction, and
 * GetCmdType gives the type of the command most recently undone or redone.
 */
using System.Collections.Generic;
using Bravenia.Logic;
using Bravenia.Model;
using Xunit;

namespace Bravenia.Tests
{
    public class LogicTests
    {
        /// <summary>
        /// Both methods append to the caller's list, so one list records the interleaved calls of
        /// every operator in a test.
        /// </summary>
        private class RecordingOperator : IOperator
        {
            private readonly string m_name;
            private readonly List<string> m_log;
            public RecordingOperator(string name, List<string> log) { m_name = name; m_log = log; }
            public void Do() { m_log.Add("do " + m_name); }
            public void Undo() { m_log.Add("undo " + m_name); }
        }

        /// <summary>
        /// Records a command as the contents editor does: the redo steps go first.
        /// </summary>
        private static void Record(UndoRedo undoRedo, string name, UndoRedoType type, List<string> log)
        {
            DirectCmd cmd = new DirectCmd();
            cmd.SetOperator(new RecordingOperator(name, log));
            cmd.CmdType = type;
            undoRedo.ClearRedoCmd();
            undoRedo.AddIUndoRedoCmd(cmd);
        }

        [Fact]
        public void UndoGoesBackNewestFirstAndRedoForwardWithinTheLevel()
        {
            List<string> log = new List<string>();
            UndoRedo undoRedo = new UndoRedo();
            // With two levels, four commands recorded and three undos logged (d, c, b), command a
            // can no longer be undone.
            undoRedo.SetUndoLevels(2);
            Record(undoRedo, "a", UndoRedoType.PictureRotate, log);
            Record(undoRedo, "b", UndoRedoType.AutoSort, log);
            Record(undoRedo, "c", UndoRedoType.Evc, log);
            Record(undoRedo, "d", UndoRedoType.PictureRotate, log);

            // Trace: undo d leaves 2 (c, b), undo c leaves 1, undo b leaves 0, and a fourth Undo
            // returns 0 and logs nothing.
            Assert.Equal(2, undoRedo.Undo());
            Assert.Equal(UndoRedoType.PictureRotate, undoRedo.GetCmdType());
            Assert.Equal(1, undoRedo.Undo());
            Assert.Equal(UndoRedoType.Evc, undoRedo.GetCmdType());
            Assert.Equal(0, undoRedo.Undo());
            Assert.Equal(0, undoRedo.Undo());
            // Redo runs oldest-first from the undone steps: b leaves 2 (c, d), then c leaves 1.
            Assert.Equal(2, undoRedo.Do());
            Assert.Equal(1, undoRedo.Do());
            Assert.Equal(UndoRedoType.Evc, undoRedo.GetCmdType());

            Assert.Equal(new[] { "undo d", "undo c", "undo b", "do b", "do c" }, log);
        }

        [Fact]
        public void ANewCommandDropsTheRedoStepsAndClearingDropsAll()
        {
            List<string> log = new List<string>();
            UndoRedo undoRedo = new UndoRedo();
            // Trace: a and b are recorded, b is undone, and recording c clears the redo list, so b
            // can never be redone.
            Record(undoRedo, "a", UndoRedoType.PictureRotate, log);
            Record(undoRedo, "b", UndoRedoType.PictureRotate, log);
            undoRedo.Undo();
            Record(undoRedo, "c", UndoRedoType.AutoSort, log);

            // Undo c leaves a (1), undo a leaves 0, and a further Undo returns 0 with no log
            // entry.
            Assert.Equal(1, undoRedo.Undo());
            Assert.Equal(0, undoRedo.Undo());
            Assert.Equal(0, undoRedo.Undo());

            // After clearing, neither Undo nor Do reaches an operator; the log still ends with the
            // three undos made before the clear.
            undoRedo.ClearUndoRedoCmd();
            Assert.Equal(0, undoRedo.Undo());
            Assert.Equal(0, undoRedo.Do());
            Assert.Equal(new[] { "undo b", "undo c", "undo a" }, log);
        }

        [Fact]
        public void UndoingAnAutoSortGivesBackTheOrderBeforeTheSort()
        {
            PlaylistData playlist = new PlaylistData();
            MediaFileProperty b = new MediaFileProperty { FileName = "b.jpg" };
            MediaFileProperty a = new MediaFileProperty { FileName = "a.jpg" };
            playlist.ContentsData.Add(b);
            playlist.ContentsData.Add(a);
            SortOperator sort = new SortOperator();
            sort.Playlist = playlist;
            DirectCmd cmd = new DirectCmd();
            cmd.SetOperator(sort);
            cmd.CmdType = UndoRedoType.AutoSort;
            UndoRedo undoRedo = new UndoRedo();
            undoRedo.ClearRedoCmd();
            undoRedo.AddIUndoRedoCmd(cmd);
            // This reorders the list to a, b after the command is recorded, as a sort would; Undo
            // must restore b, a, the order before the move.
            playlist.ContentsData.Move(1, 0);

            // The only command has been undone, so 0 steps remain.
            Assert.Equal(0, undoRedo.Undo());
            Assert.Equal(new[] { b, a }, playlist.ContentsData);
        }
    }
}
