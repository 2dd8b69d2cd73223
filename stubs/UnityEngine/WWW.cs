// Stand-in for UnityEngine.WWW: the game server's, its file host's, the location service's and Facebook's pictures' URLs are answered in-process by their stand-ins; any other URL fails as if offline. Nothing reaches the network.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            string error = null;
            bytes = FB.Picture(url) ?? GameServer.Answer(url, postData, headers, out error) ?? new byte[0];
            this.error = error;
        }

        public string url { get; private set; }
        public byte[] bytes { get; private set; }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public string error { get; private set; }
        public override bool keepWaiting { get { return false; } }

        public void Dispose() { }
    }
}
