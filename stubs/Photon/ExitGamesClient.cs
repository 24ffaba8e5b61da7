// Stand-in for the Photon client library types PUN classic uses (Hashtable, PhotonPeer, OperationResponse, SupportClass).
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace ExitGames.Client.Photon
{
    /// <summary>Property table: a missing key reads as null.</summary>
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get
            {
                object value;
                TryGetValue(key, out value);
                return value;
            }
            set { base[key] = value; }
        }
    }

    public class PhotonPeer
    {
        // The in-process cloud has no wire: its latency is whatever this holds (0 unless set).
        public int RoundTripTime { get; set; }
    }

    public class OperationResponse
    {
        public Dictionary<byte, object> Parameters = new Dictionary<byte, object>();
    }

    public static class SupportClass
    {
        public static string DictionaryToString(IDictionary dictionary)
        {
            if (dictionary == null)
            {
                return "null";
            }
            StringBuilder sb = new StringBuilder("{");
            bool first = true;
            foreach (DictionaryEntry entry in dictionary)
            {
                if (!first)
                {
                    sb.Append(", ");
                }
                first = false;
                sb.Append(entry.Key).Append('=').Append(entry.Value == null ? "null" : entry.Value.ToString());
            }
            return sb.Append('}').ToString();
        }
    }
}

/// <summary>The client's connection to the (in-process) Photon cloud.</summary>
public class NetworkingPeer : ExitGames.Client.Photon.PhotonPeer
{
}

/// <summary>Operation parameter keys read by WebRpcResponse.</summary>
public static class ParameterCode
{
    public const byte WebRpcReturnMessage = 206;
    public const byte WebRpcReturnCode = 207;
    public const byte WebRpcParameters = 208;
    public const byte UriPath = 209;
}
