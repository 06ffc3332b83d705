/*
 * Keeps the undo/redo history as one list with the newest command at index 0, and a position that
 * marks the next command to undo. Commands before that position have been undone and can be
 * redone. Undo reverts the command at the position and steps one older, while Do steps one newer
 * and reapplies that command. Each call stores the replayed command's type and operator for
 * GetCmdType and GetOperator. ClearRedoCmd must run before AddIUndoRedoCmd: it drops the undone
 * commands and sets the position to 0, the slot the new command then takes.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;


namespace Bravenia.Logic
{
    /// <summary>
    /// 撤销重做
    /// </summary>
    public class UndoRedo : IUndoRedo
    {
        private const string Begin = "Begin";
        private const string End = "End";

        private const int InitValue = -1;

        private int m_curPosition;

        private IUndoRedoCmd m_curCmd;
        private IOperator m_ope;

        private const int UndoRedoLevel = 256;

        private Collection<IUndoRedoCmd> m_cmd;

        private UndoRedoType m_cmdType; 

        private int m_undoLevel = UndoRedoLevel;

        public UndoRedo()
        {
            m_cmd = new Collection<IUndoRedoCmd>();
            m_curPosition = InitValue;
        }

        #region IUndoRedo Members

        public virtual int Undo()
        {
            int ret = 0;
            // The position is InitValue until the first command is recorded, and again after
            // ClearUndoRedoCmd: then there is nothing to undo.
            if (InitValue < m_curPosition && m_curPosition < m_cmd.Count)
            {
                m_curCmd = m_cmd[m_curPosition];
                m_cmdType = m_curCmd.GetCmdType();
                m_ope = m_curCmd.GetOperator();
                m_curCmd.Undo();
                m_curPosition++;
                // Example: with 3 commands at position 0, Undo reverts m_cmd[0], moves to 1 and
                // returns 2, the number still undoable.
                ret = m_cmd.Count - m_curPosition;
            }

            return ret;
        }

        public virtual int Do()
        {
            int ret = 0;
            if (m_curPosition > 0)
            {
                m_curPosition--;
                m_curCmd = m_cmd[m_curPosition];
                m_cmdType = m_curCmd.GetCmdType();
                m_ope = m_curCmd.GetOperator();
                m_curCmd.Do();
                // Returns how many commands remain redoable. From position 1, Do reapplies
                // m_cmd[0] and returns 0.
                ret = m_curPosition;
            }
            return ret;
        }

        public void SetUndoLevels(int undoLevel)
        {
            m_undoLevel = undoLevel;
        }

        public virtual void AddIUndoRedoCmd(IUndoRedoCmd cmd)
        {
            // With the default level of 256, the list reaches 257 entries before a new command
            // makes this drop the oldest one, which sits at the end.
            if (m_cmd.Count > m_undoLevel)
            { //Undo/Redo操作栈满之时 最老的操作将被弃掉
                m_cmd.RemoveAt(m_cmd.Count - 1);
            }

            m_cmd.Insert(0, cmd);
        }


        public virtual void ClearRedoCmd()
        {
            // Removing index 0 once per undone command discards exactly those commands. At
            // position -1 or 0, nothing is removed.
            for (int i = 0; i < m_curPosition; ++i)
            {
                m_cmd.RemoveAt(0);
            }
            m_curPosition = 0;
        }

        public virtual void ClearUndoRedoCmd()
        {
            m_cmd.Clear();
            m_curPosition = InitValue;
        }

        #endregion

        public virtual UndoRedoType GetCmdType()
        {
            return m_cmdType;
        }

        public virtual IOperator GetOperator()
        {
            return m_ope;
        }


        private bool CheckLevel()
        {
            return false;
        }

        private bool CanUndo()
        {
            return false;
        }

        private bool CanRedo()
        {
            return false;

        }
    }
}
