/*
 * Declares generic delegate types for one- or two-argument callbacks, each with or without a
 * result.
 */
namespace cliext
{
    internal delegate void binary_delegate_noreturn<TArg1, TArg2>(TArg1 arg1, TArg2 arg2);
    internal delegate TResult binary_delegate<TArg1, TArg2, TResult>(TArg1 arg1, TArg2 arg2);
    internal delegate void unary_delegate_noreturn<TArg>(TArg arg);
    internal delegate TResult unary_delegate<TArg, TResult>(TArg arg);
}
