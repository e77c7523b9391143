/*
 * Shows short coloured text messages on screen through GUIText objects parented under the one live
 * instance. LogMessage does nothing until an instance has awakened. Each new message appears at a
 * fixed spot and pushes the older ones up one row, and Update ages, fades and removes them.
 */
using System.Collections.Generic;
using UnityEngine;

public class OnScreenLogger : MonoBehaviour {
    private class Log {
        public Log(GUIText log, float time) {
            mLog = log;
            mTime = time;
        }

        public GUIText mLog;
        public float mTime;
    }

    private static OnScreenLogger instance;

    private const int DebugLayer = 10;
    private const int LogWidth = 300;
    private const int LogHeight = 24;
    private const int MarginBottom = 100;
    private const int MarginLeft = 100;
    private const float LogLifetime = 5.0f;
    private const float LogStartFadingTime = 4.0f;
    private const int LogFontSize = 18;

    private List<Log> mLogs = new List<Log>();


    public static void LogMessage(string text, Color color) {
        if (instance != null) {
            GUIText log = instance.InsertLog();
            log.text = text;
            log.color = color;
        }
    }

    private void Awake() {
        instance = this;
    }

    private void OnDestroy() {
        instance = null;
    }

    private void Update() {
        // Expired logs are collected first because removing from mLogs inside its own foreach
        // would throw.
        List<Log> disposed = new List<Log>();

        float deltaTime = Time.deltaTime;
        foreach (Log log in mLogs) {
            log.mTime += deltaTime;

            if (log.mTime > LogLifetime) {
                disposed.Add(log);
            }
            else if (log.mTime > LogStartFadingTime) {
                Color color = log.mLog.color;
                // Alpha falls linearly over the last second of a log's life. At 4.5 seconds it is
                // 1 - 0.5 / 1 = 0.5.
                color.a = 1.0f - (log.mTime - LogStartFadingTime) / (LogLifetime - LogStartFadingTime);
                log.mLog.color = color;
            }
        }

        foreach (Log log in disposed) {
            GameObject.Destroy(log.mLog.gameObject);
            mLogs.Remove(log);
        }
    }


    private GUIText InsertLog() {
        // move previous all upwards
        foreach (Log log in mLogs) {
            Vector3 position = log.mLog.transform.position;
            // GUIText positions are viewport fractions, so the 24-pixel row height is divided by
            // the screen height. On a 1080-pixel screen each row moves up by about 0.022.
            position.y += (float)LogHeight / Screen.height;
            log.mLog.transform.position = position;
        }

        // compose
        GUIText result = (new GameObject("Log", typeof(GUIText))).GetComponent<GUIText>();
        result.gameObject.layer = 11;
        result.fontSize = LogFontSize;
        result.gameObject.hideFlags = HideFlags.HideInHierarchy;

        GameUtility.Parent(result.transform, transform);

        // insert
        mLogs.Add(new Log(result, 0.0f));

        // place
        Vector2 pos = new Vector2((float)MarginLeft, (float)MarginBottom);
        // Places the text 100 pixels from the left and bottom edges, converted to viewport
        // fractions.
        result.transform.position = new Vector3(pos.x / Screen.width, pos.y / Screen.height);

        return result;
    }
}
