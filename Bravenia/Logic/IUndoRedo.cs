/*
 * Defines the undo/redo contracts. An IOperator applies and reverts one edit, and an IUndoRedoCmd
 * pairs an operator with its UndoRedoType. IUndoRedo holds the command history and exposes the
 * type and operator of a command. UndoRedoState lets an operator reset its settings.
 */
namespace Bravenia.Logic
{
    public enum UndoRedoType
    {
        PictureRotate,
        AutoSort,
        Evc
    }

    /// <summary>
    /// 操作
    /// </summary>
    public interface IOperator
    {
        void Do();
        void Undo();
    }

    /// <summary>
    /// 记录命令
    /// </summary>
    public interface IUndoRedoCmd
    {
        void Do();
        void Undo();
        UndoRedoType GetCmdType();
        IOperator GetOperator();
    }

    /// <summary>
    /// 撤销重做
    /// </summary>
    public interface IUndoRedo
    {
        int Do();
        int Undo();
        void AddIUndoRedoCmd(IUndoRedoCmd cmd);
        void ClearRedoCmd();
        void ClearUndoRedoCmd();
        UndoRedoType GetCmdType();
        IOperator GetOperator();
    }

    /// <summary>
    /// 状态接口
    /// </summary>
    public interface UndoRedoState
    {
        void Reset();
    }

}
