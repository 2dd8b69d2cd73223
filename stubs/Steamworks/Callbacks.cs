// Stand-in for Steamworks.NET's Callback<T> and CallResult<T>: handlers registered here are answered by SteamClient on the frame after the call.
namespace Steamworks
{
    internal interface ISteamHandler
    {
        bool Deliver(object result, ulong call);
    }

    public sealed class Callback<T> : ISteamHandler
    {
        public delegate void DispatchDelegate(T param);

        private readonly DispatchDelegate _func;

        private Callback(DispatchDelegate func) { _func = func; }

        /// <summary>Registers func for every T the client posts from now on.</summary>
        public static Callback<T> Create(DispatchDelegate func)
        {
            var callback = new Callback<T>(func);
            SteamClient.Register(callback);
            return callback;
        }

        bool ISteamHandler.Deliver(object result, ulong call)
        {
            if (call != 0 || !(result is T)) return false;
            _func?.Invoke((T)result);
            return true;
        }
    }

    public sealed class CallResult<T> : ISteamHandler
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        private APIDispatchDelegate _func;
        private ulong _call;

        private CallResult(APIDispatchDelegate func) { _func = func; }

        public static CallResult<T> Create(APIDispatchDelegate func = null)
        {
            var result = new CallResult<T>(func);
            SteamClient.Register(result);
            return result;
        }

        /// <summary>Waits for the result of one call (a later Set replaces it); func, if given, replaces the handler.</summary>
        public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
        {
            if (func != null) _func = func;
            _call = hAPICall.m_SteamAPICall;
        }

        bool ISteamHandler.Deliver(object result, ulong call)
        {
            if (call == 0 || call != _call || !(result is T)) return false;
            _call = 0;
            _func?.Invoke((T)result, false);
            return true;
        }
    }
}
