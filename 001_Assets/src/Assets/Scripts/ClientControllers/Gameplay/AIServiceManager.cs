using System;
using System.Collections.Generic;
using UnityEngine;
using VKSdk.WebService;

// The game's client of its AI evaluation service: a query ("evalscore" for every position of a game,
// "evalscoreone" for one) goes through the game's web API (API code "aiEvalScore") and its answer, a
// DAIEvalScoreList as JSON, is handed to the listeners as (code, status 0 when answered, data).
public class AIServiceManager : MonoBehaviour
{
    private Action<string, int, string> listeners;
    private readonly Queue<string> codeWaitings = new Queue<string>();

    void Awake()
    {
        VKWebServiceController.Instance.AddListener(OnWebServiceResponse);
    }

    void OnDestroy()
    {
        if (VKWebServiceController.Instance != null)
            VKWebServiceController.Instance.RemoveListener(OnWebServiceResponse);
    }

    public void AddListener(Action<string, int, string> listener)
    {
        listeners += listener;
    }

    public void RemoveListener(Action<string, int, string> listener)
    {
        listeners -= listener;
    }

    // fen: "<fen> moves m1 m2 …" or one position; depth: the engine's search depth.
    public void AIQueryEvalScore(string code, string fen, int depth)
    {
        WWWForm form = new WWWForm();
        form.AddField("type", code);
        form.AddField("fen", fen);
        form.AddField("depth", depth);
        codeWaitings.Enqueue(code);
        VKWebServiceController.Instance.SendPostRequest("aiEvalScore", form, false);
    }

    public void OnWebServiceResponse(string code, int wstatus, string data, string baseData)
    {
        if (code != "aiEvalScore" || codeWaitings.Count == 0) return;
        string aiCode = codeWaitings.Dequeue();
        if (listeners != null)
            listeners(aiCode, (VKWebServiceStatus)wstatus == VKWebServiceStatus.OK ? 0 : wstatus, data);
    }
}
