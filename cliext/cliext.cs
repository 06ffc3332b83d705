namespace cliext
{
    /// <summary>
    /// Generic delegate shapes for one or two arguments, with and without a result.
    /// </summary>
    internal delegate void binary_delegate_noreturn<TArg1, TArg2>(TArg1 p0, TArg2 p1);
    internal delegate TResult binary_delegate<TArg1, TArg2, TResult>(TArg1 p0, TArg2 p1);
    internal delegate void unary_delegate_noreturn<TArg>(TArg p0);
    internal delegate TResult unary_delegate<TArg, TResult>(TArg p0);
}
