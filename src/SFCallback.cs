/// <summary>
/// Nests void delegate types taking zero to four arguments, so callers refer to them as
/// SFCallback.SFCallbackHandler or SFCallback.SFCallbackHandler&lt;T&gt;.
/// </summary>
public class SFCallback
{
    public delegate void SFCallbackHandler();

    public delegate void SFCallbackHandler<T>(T arg1);

    public delegate void SFCallbackHandler<T, U>(T arg1, U arg2);

    public delegate void SFCallbackHandler<T, U, V>(T arg1, U arg2, V arg3);

    public delegate void SFCallbackHandler<T, U, V, X>(T arg1, U arg2, V arg3, X arg4);
}
