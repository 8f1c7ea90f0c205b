/*
 * Runs path requests one at a time: callers pass start, end and a callback to the static
 * RequestPath, which queues them, and only one request is handed to PathFinding at a time.
 * PathFinding must then call FinishedProcessing, which returns the result to that request's
 * callback and starts the next queued one; until then new requests wait in the queue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RequestManager : MonoBehaviour
{
    private Queue<PathRequest> requestQueue = new Queue<PathRequest>();
    PathRequest currentRequest;

    /// <summary>
    /// Set in Awake; the static RequestPath goes through it, so a RequestManager must have woken
    /// first.
    /// </summary>
    private static RequestManager instance;
    PathFinding pathFinding;
    bool isProcessing;

    private void Awake()
    {
        instance = this;
        pathFinding = GetComponent<PathFinding>();
    }

    public static void RequestPath(Vector3 pathStart, Vector3 pathEnd, Action<Vector3[], bool> callback)
    {
        PathRequest newRequest = new PathRequest(pathStart, pathEnd, callback);
        instance.requestQueue.Enqueue(newRequest);
        instance.TryProcessNext();

    }

    private void TryProcessNext()
    {
        if (!isProcessing && requestQueue.Count > 0)
        {
            currentRequest = requestQueue.Dequeue();
            isProcessing = true;
            pathFinding.StartPath(currentRequest.pathStart, currentRequest.pathEnd);
        }

    }

    public void FinishedProcessing(Vector3[] path, bool success)
    {
        // The callback runs before isProcessing clears, so a callback calling RequestPath only
        // queues, and TryProcessNext below starts it.
        currentRequest.callback(path, success);
        isProcessing = false;
        TryProcessNext();
    }

    private struct PathRequest
    {
        public Vector3 pathStart;
        public Vector3 pathEnd;
        public Action<Vector3[], bool> callback;

        public PathRequest(Vector3 _pathStart, Vector3 _pathEnd, Action<Vector3[], bool> _callback)
        {
            pathStart = _pathStart;
            pathEnd = _pathEnd;
            callback = _callback;
        }
    }

}
