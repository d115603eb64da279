/*
 * Sends JSON payloads to a game server as HTTP POSTs, with at most one request in flight at a
 * time. Json starts a JsonSender coroutine at once when Sender is null; otherwise it appends to
 * WaitRequests and, if needed, starts WaitSenderCorr. WaitSenderCorr launches the oldest queued
 * request each time Sender clears. JsonSender posts the payload under form field "s" to the base
 * URL plus the request name, passes the reply text or "error" to the callback, then clears Sender.
 * Instance is set in Awake, so callers need this component awake before calling Json.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace Server
{
    public class Request : MonoBehaviour
    {
        /// <summary>
        /// The request name is concatenated straight onto this base with no separator, as the
        /// fallback's trailing slash allows.
        /// </summary>
        static string Server => Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "https://api.game-backend.example/api/server/";

        /// <summary>
        /// Callback argument is either the trimmed reply text or the literal "error".
        /// </summary>
        public delegate void Delegate(string s);

        public static Request Instance { get; set; }

        #region << JSON >>

        private void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Non-null while a JsonSender coroutine runs; acts as the lock that keeps requests one at
        /// a time, and only JsonSender clears it.
        /// </summary>
        IEnumerator Sender;
        /// <summary>
        /// Non-null while the queue drainer runs, which stops Json from starting a second drainer.
        /// </summary>
        IEnumerator WaitSender;

        public class WaitRequestClass
        {
            public string request;
            public string json;
            public Delegate del;
        }
        /// <summary>
        /// First-in, first-out queue: requests are added at the end and taken from index 0.
        /// </summary>
        List<WaitRequestClass> WaitRequests = new List<WaitRequestClass>();

        public void Json(string request, string json, Delegate del = null)
        {
            if (Sender == null)
            {
                Debug.Log("Send Request: " + request);

                Sender = JsonSender(request, json, del);
                StartCoroutine(Sender);
            }
            else
            {
                WaitRequestClass WRC = new WaitRequestClass();
                WRC.request = request;
                WRC.json = json;
                WRC.del = del;

                WaitRequests.Add(WRC);

                if (WaitSender == null)
                {
                    WaitSender = WaitSenderCorr();
                    StartCoroutine(WaitSender);
                }
            }
        }

        private IEnumerator WaitSenderCorr()
        {
            while (true)
            {
                // Only one queued request is launched per pass, so the next one waits until this
                // one clears Sender.
                if (Sender == null)
                {
                    Debug.Log("Send Request: " + WaitRequests[0].request);

                    Sender = JsonSender(WaitRequests[0].request, WaitRequests[0].json, WaitRequests[0].del);
                    StartCoroutine(Sender);

                    WaitRequests.RemoveAt(0);
                }

                // Yields one frame per count returned by Skiper(1, true) before checking again.
                for (int i = 0; i < HelpersScript.CorroutineHelper.Skiper(1, true); i++)
                    yield return null;

                // The queue is never empty at the top of the loop, because the loop exits here
                // once it drains; clearing WaitSender lets a later Json start a new drainer.
                if (WaitRequests.Count == 0)
                {
                    WaitSender = null;
                    break;
                }
            }
        }

        IEnumerator JsonSender(string r, string s, Delegate del)
        {
            while (true)
            {
                WWWForm form = new WWWForm();
                form.AddField("s", s);
                UnityWebRequest www = UnityWebRequest.Post(Server + r, form);

                // Suspends the coroutine until the request completes or fails.
                yield return www.SendWebRequest();
                if (www.isNetworkError || www.isHttpError)
                {
                    Debug.Log(www.error);
                    www.Dispose();
                    // Network and HTTP failures both reach the callback as "error".
                    if (del != null)
                        del("error");
                    // Sender is cleared only after the callback, so any Json call made inside the
                    // callback is queued rather than sent at once.
                    Sender = null;
                    break;
                }
                else
                {
                    // The text is turned back into UTF-8 bytes so the trim below counts bytes, not
                    // characters.
                    byte[] bytes = Encoding.UTF8.GetBytes(www.downloadHandler.text);
                    www.Dispose();
                    // The first three bytes of every reply are dropped; a shorter reply leaves "".
                    string downloadHandlerText = Encoding.UTF8.GetString(bytes, Math.Min(3, bytes.Length), Math.Max(0, bytes.Length - 3));
                    if (del != null)
                        del(downloadHandlerText);
                    Sender = null;
                    break;
                }
            }
        }

        #endregion
    }
}
