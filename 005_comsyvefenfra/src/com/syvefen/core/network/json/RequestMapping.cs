/*
 * Turns incoming JSON into typed responses. It first parses the text as a plain Response to read
 * the "m" type code and looks up the type registered for that code. It then deserializes the same
 * text again as that type. Unregistered codes fall back to UnknownResponse and are logged.
 */
using System;
using System.Collections.Generic;
using com.syvefen.core.log;
using com.syvefen.fra.network.message;
using Newtonsoft.Json;

namespace com.syvefen.core.network.json
{
    public class RequestMapping
    {
        private readonly Dictionary<int, Type> _responseTypeMap;

        /// <summary>
        /// Each key is unboxed to int, so keys must be ints or int-based enums. Two keys with the
        /// same int value make Add throw ArgumentException.
        /// </summary>
        public RequestMapping(Dictionary<object, Type> responseTypeMap)
        {
            _responseTypeMap = new Dictionary<int, Type>();

            foreach (var kvp in responseTypeMap)
            {
                _responseTypeMap.Add((int)kvp.Key, kvp.Value);
            }
        }

        private Type GetType(int requestType)
        {
            if (_responseTypeMap.ContainsKey(requestType))
            {
                return _responseTypeMap[requestType];
            }

            return typeof(UnknownResponse);
        }
        public Response Parse(string json)
        {
            // This first pass sits outside the try, so malformed JSON throws here without the
            // parse-error log.
            var resp = JsonConvert.DeserializeObject<Response>(json);
            var type = GetType(resp.RequestType);
            try
            {
                if (type == typeof(UnknownResponse))
                {
                    Loggers.NetworkSocial.Error("UnknownResponse: json: {0}", json);   
                }
                
                return (Response)JsonConvert.DeserializeObject(json, type);
            }
            catch (Exception)
            {
                Loggers.NetworkSocial.Error("Parse error: MessageType: {0}", resp.RequestType);
                // Rethrows with the original stack after logging the type code.
                throw;
            }
        }
    }
}
