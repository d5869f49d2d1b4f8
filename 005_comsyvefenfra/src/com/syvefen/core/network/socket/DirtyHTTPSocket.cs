/*
 * Sends GET or POST requests with Unity's WWW class and starts one coroutine per request. The
 * callback receives the response text only when there is no error and some "status" header
 * contains "200". Every other outcome is only logged, and the callback is not called. Each call
 * also returns its WWW object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using com.syvefen.core.log;
using UnityEngine;

namespace com.syvefen.core.network.socket
{
    public class DirtyHTTPSocket : MonoBehaviour
    {
        /// <summary>
        /// Body is UTF-8-encoded, so non-ASCII characters in the JSON are sent as written.
        /// </summary>
        public WWW POST(string urlToPost, string json, Action<string> onSuccess)
        {
            Loggers.NetworkSocial.Trace("WWW W: {0}, {1}", urlToPost, json);
            // Giving WWW a body makes it send a POST.
            WWW www = new WWW (urlToPost, Encoding.UTF8.GetBytes(json));
            StartCoroutine(WaitForRequest(www, onSuccess));
            return www;
        }

        public WWW GET(string url, Action<string> onSuccess)
        {
            Loggers.NetworkSocial.Trace("WWW W: {0}", url);
            WWW www = new WWW (url);
            StartCoroutine(WaitForRequest(www, onSuccess));
            return www;
        }

        private IEnumerator WaitForRequest(WWW www, Action<string> onSuccess)
        {
            // Yielding a WWW suspends the coroutine until the download finishes.
            yield return www;

            // check for errors
            if (string.IsNullOrEmpty(www.error))
            {
                bool statusOk = false;
                
                if (www.responseHeaders.Count > 0)
                {
                    foreach (var entry in www.responseHeaders)
                    {
                        // The header name is compared case-insensitively, and the value is matched
                        // as a substring, so "HTTP/1.1 200 OK" passes.
                        if(entry.Key.ToLower().Equals("status") && entry.Value.Contains("200"))
                        {
                            statusOk = true;
                        }
                    }
                }

                // A response with no headers at all leaves statusOk false, so its body is dropped.
                if(!statusOk)
                {
                    Loggers.NetworkSocial.Warn("WWW Status not 200: {0}", www.error);
                }
                else
                {
                    Loggers.NetworkSocial.Trace("WWW R: {0}", www.text);
                    onSuccess(www.text);
                }
            }
            else
            {
                Loggers.NetworkSocial.Warn("WWW Error: {0}", www.error);
            }
        }
    }
}
