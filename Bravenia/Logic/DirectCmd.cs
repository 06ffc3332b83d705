/*
 * Wraps one IOperator as an undo/redo command: Do and Undo forward straight to the operator, and
 * the command carries an UndoRedoType tag. SetOperator has to be called before Do or Undo, because
 * both call through the stored operator.
 */
using Bravenia.Model;

namespace Bravenia.Logic
{
    public class DirectCmd : IUndoRedoCmd
    {
        private IOperator m_operator;
        private UndoRedoType m_cmdType;

        #region IUndoRedoCmd Members

        /// <summary>
        /// 执行操作
        /// </summary>
        public virtual void Do()
        {
            m_operator.Do();
        }

        /// <summary>
        /// 撤销操作
        /// </summary>
        public virtual void Undo()
        {
            m_operator.Undo();
        }

        public void SetOperator(IOperator ope)
        {
            m_operator = ope;
        }

        /// <summary>
        /// If this is never set, GetCmdType returns PictureRotate, the enum's default zero value.
        /// </summary>
        public UndoRedoType CmdType
        {
            set { m_cmdType = value; }
        }


        public virtual UndoRedoType GetCmdType()
        {
            return m_cmdType;
        }

        public virtual IOperator GetOperator()
        {
            return m_operator;
        }

        #endregion


    }
}
