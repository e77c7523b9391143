/*
 * Shows floating toast messages. The static Show creates one PopupRoot from Resources on first
 * use, then adds a label cloned from messageTemplate at startPos. Push raises older messages so
 * none overlap the new one. Each message runs Process, which makes it rise, fades it over its last
 * 0.3 seconds, then removes it from mMessages and destroys it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Popup : MonoBehaviour
{
    private static Popup mInstance;
    public GameObject messageTemplate;
    public float messageHeight;
    public Vector3 startPos;
    private List<Transform> mMessages = new List<Transform>();

    private void OnDestroy()
    {
        // Clearing the static reference makes the next Show load a fresh root once this one is
        // gone.
        mInstance = null;
    }

    private void Add(string text)
    {
        var go = Instantiate(messageTemplate) as GameObject;
        var pose = go.transform;
        pose.SetParent(this.transform, false);

        // The template's first child must carry a UILabel.
        var label = pose.GetChild(0).GetComponent<UILabel>();
        label.text = text;

        pose.localPosition = startPos;

        // Push runs before the new message is added, so only existing messages move.
        Push();
        mMessages.Add(pose);

        Coroutines.Append(go, Process(pose), "Process", 0);
    }

    private void Push()
    {
        // Walks from newest to oldest. Any message below the line is raised to it, and the line
        // moves up one messageHeight. The walk stops at the first message already high enough.
        // Example: startPos.y 0 and height 40 lift a newest message at y 10 to 40; the next one
        // must then sit at least at 80.
        float bottom = startPos.y + messageHeight;

        for (int i = mMessages.Count - 1; i >= 0; --i)
        {
            var pos = mMessages[i].localPosition;
            if (pos.y < bottom)
            {
                pos.y = bottom;
                bottom = pos.y + messageHeight;
                mMessages[i].localPosition = pos;
            }
            else break;
        }
    }

    private IEnumerable Process(Transform pose)
    {
        float speed = 0;
        
        var widget = pose.GetComponent<UIWidget>();

        for (float t = 0; t < 1.0f;)
        {
            float dt = Time.deltaTime;
            t = t + dt;

            // 팝업창이 올라가는 속도

            var pos = pose.localPosition;
            pos.y = pos.y + speed * Time.deltaTime;
            pose.localPosition = pos;

            // Speed eases toward 200 units per second, so the message accelerates smoothly from
            // rest.
            speed = Mathf.Lerp(speed, 200, 3.0f * dt);

            if (t > 0.7f)
            {
                // At t 0.85, alpha = 1 - 0.15 / 0.3 = 0.5; it reaches 0 at t 1.
                float alpha = Mathf.Clamp01(1.0f - ((t - 0.7f) / 0.3f));
                widget.alpha = alpha;
            }

            yield return 0;
        }

        // 다 쓰면 삭제 해주는
        mMessages.Remove(pose);
        DestroyImmediate(pose.gameObject);
    }

    // 스태틱 변수, 스태틱 함수 
    public static void Show(string text)
    {
        if (mInstance == null)
        {
            mInstance = (Instantiate(Resources.Load("Templates/Common/UI/PopupRoot")) as GameObject).GetComponent<Popup>();
        }

        mInstance.Add(text);
    }
}
