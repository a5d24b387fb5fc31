using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

namespace VKSdk.WebService
{
    /// <summary>The game's web API: requests sent by API code (its path and method from the API list) to the
    /// domain the version file gives; each answer {"status", "message", "data"} is handed to the listeners as
    /// (code, status, data, baseData): data the "data" part, baseData the whole answer.</summary>
    public class VKWebServiceController : MonoBehaviour
    {
        public const int MAX_RETRY = 2;
        public const int TIMEOUT = 15;
        /// <summary>Failed requests in a row (codes not ignored) after which the connection counts as lost.</summary>
        public const int MAX_FAIL = 3;

        public static string domain = "";

        public Action onLogout;
        public Action onLostInternetSoFar;

        private readonly Dictionary<string, string[]> apis = new Dictionary<string, string[]>();
        private readonly List<string> ignoreCodes = new List<string>();
        private UnityAction<string, int, string, string> listeners;
        private string token = "";
        private int countFail;

        private static VKWebServiceController instance;
        public static VKWebServiceController Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject("VKWebServiceController");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<VKWebServiceController>();
                }
                return instance;
            }
        }

        /// <summary>Reads the API list: one API a line, "code METHOD path"; '#' starts a comment.</summary>
        public void LoadApiList(string text)
        {
            foreach (string line in text.Split('\n'))
            {
                string s = line.Trim();
                if (s.Length == 0 || s.StartsWith("#")) continue;
                string[] parts = s.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length < 3) continue;
                apis[parts[0]] = new[] { parts[1].ToUpper(), parts[2] };
            }
        }

        /// <summary>Codes sent in the background: their failures don't count toward a lost connection.</summary>
        public void AddIgnoreCodes(List<string> codes)
        {
            ignoreCodes.AddRange(codes);
        }

        public void SetToken(string token)
        {
            this.token = token ?? "";
        }

        public void AddListener(UnityAction<string, int, string, string> listener)
        {
            listeners -= listener;
            listeners += listener;
        }

        public void RemoveListener(UnityAction<string, int, string, string> listener)
        {
            listeners -= listener;
        }

        public void SendGetRequest(string code, string para, bool isRetry)
        {
            Send(code, para, null, isRetry);
        }

        public void SendPostRequest(string code, WWWForm form, bool isRetry)
        {
            Send(code, "", form ?? new WWWForm(), isRetry);
        }

        private void Send(string code, string para, WWWForm form, bool isRetry)
        {
            string[] api;
            if (!apis.TryGetValue(code, out api))
            {
                Debug.LogError("VKWebService: no API " + code);
                Response(code, VKWebServiceStatus.SERVER_EXCEPTION, "", "");
                return;
            }
            string url = domain.TrimEnd('/') + api[1] + (para ?? "");
            StartCoroutine(IESend(code, api[0], url, form, isRetry ? MAX_RETRY : 0));
        }

        private IEnumerator IESend(string code, string method, string url, WWWForm form, int retry)
        {
            for (int attempt = 0; ; attempt++)
            {
                using (UnityWebRequest request = method == "POST" ? UnityWebRequest.Post(url, form) : UnityWebRequest.Get(url))
                {
                    request.timeout = TIMEOUT;
                    if (!string.IsNullOrEmpty(token))
                    {
                        request.SetRequestHeader("Authorization", "Bearer " + token);
                    }
                    yield return request.SendWebRequest();

                    if (request.result == UnityWebRequest.Result.ConnectionError && attempt < retry)
                    {
                        continue;
                    }
                    HandleResponse(code, request);
                    yield break;
                }
            }
        }

        private void HandleResponse(string code, UnityWebRequest request)
        {
            if (request.result == UnityWebRequest.Result.ConnectionError)
            {
                if (!ignoreCodes.Contains(code) && ++countFail >= MAX_FAIL)
                {
                    countFail = 0;
                    if (onLostInternetSoFar != null) onLostInternetSoFar();
                }
                Response(code, VKWebServiceStatus.NETWORK_ERROR, "", request.error);
                return;
            }
            countFail = 0;

            string baseData = request.downloadHandler.text;
            if (request.responseCode == 401)
            {
                Response(code, VKWebServiceStatus.TOKEN_EXPIRED, "", baseData);
                if (onLogout != null) onLogout();
                return;
            }

            JObject json = null;
            try { json = JObject.Parse(baseData); } catch (Exception) { }
            if (request.result != UnityWebRequest.Result.Success || json == null || (int?)json["status"] != 0)
            {
                Response(code, VKWebServiceStatus.SERVER_EXCEPTION, "", baseData);
                return;
            }
            JToken data = json["data"];
            string strData = data == null || data.Type == JTokenType.Null ? "" : data.Type == JTokenType.String ? (string)data : data.ToString(Newtonsoft.Json.Formatting.None);
            Response(code, VKWebServiceStatus.OK, strData, baseData);
        }

        private void Response(string code, VKWebServiceStatus status, string data, string baseData)
        {
            VKDebug.Log("VKWebService " + code + " " + status);
            if (listeners != null) listeners(code, (int)status, data, baseData);
        }
    }
}
