using Photon.Realtime;
using System.Collections.Generic;
using ExitGames.Client.Photon;

namespace Photon.Realtime
{


    /// <summary>Container for fields of a WebRPC response. Read the External WebRpcs documentation to find which fields get set.</summary>
    /// <remarks>
    /// For most cases, the ReturnCode and DebugMessage are useful when the WebRpc is set up.
    /// </remarks>
    public class WebRpcResponse
    {
        public WebRpcResponse(OperationResponse response)
        {
            object value;

            // TryGetValue sets value to null when the key is missing, and `as` also gives null for
            // a value of another type.
            response.Parameters.TryGetValue(ParameterCode.UriPath, out value);
            this.Name = value as string;

            response.Parameters.TryGetValue(ParameterCode.WebRpcReturnCode, out value);
            // ReturnCode is -1 when no code was sent. The unboxing cast only succeeds when the
            // boxed value is exactly a byte.
            this.ReturnCode = value != null ? (byte)value : -1;

            response.Parameters.TryGetValue(ParameterCode.WebRpcParameters, out value);
            this.Parameters = value as Dictionary<string, object>;

            response.Parameters.TryGetValue(ParameterCode.WebRpcReturnMessage, out value);
            this.DebugMessage = value as string;
        }

        /// <summary>
        /// Name of the WebRPC that was called.
        /// </summary>
        public string Name { get;  private set; }

        /// <summary>
        /// Result of the WebRPC call. As convention all ResultCode .Ok equals 0. Other codes are up to the service.
        /// </summary>
        public int ReturnCode { get; private set; }

        /// <summary>
        /// In debug mode, the WebRPC can return a debug message. Show this in your log.
        /// </summary>
        public string DebugMessage { get; private set; }

        /// <summary>
        /// The return data of the WebRPC, if any. This can be null.
        /// </summary>
        public Dictionary<string, object> Parameters { get; private set; }

        /// <summary>
        /// Turns the response into an easier to read string.
        /// </summary>
        /// <returns>String resembling the result.</returns>
        public string ToStringFull()
        {
            // The output order is Name, ReturnCode, Parameters, DebugMessage, for example: Name=0:
            // {...} "message".
            return string.Format("{0}={2}: {1} \"{3}\"", this.Name, SupportClass.DictionaryToString(this.Parameters), this.ReturnCode, this.DebugMessage);
        }
    }
}
