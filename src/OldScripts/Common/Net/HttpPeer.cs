/*
 * Runs one WWW request. When Update polls it after it finishes, the error or the UTF-8 decoded
 * body goes to an overridable callback and the request is dropped; a new Request replaces any
 * pending one.
 */
using UnityEngine;

public class HttpPeer
{
    protected WWW mRequest;

    public void Request(string url)
    {
        mRequest = new WWW(url);
    }

    public void Update()
    {
        if (mRequest == null)
            return;

        if (false == mRequest.isDone)
            return;

        if (!string.IsNullOrEmpty(mRequest.error))
        {
            OnError(mRequest.error);
            mRequest = null;
        }
        else
        {
            string data = System.Text.Encoding.UTF8.GetString(mRequest.bytes);
            OnResponse(data);
            mRequest = null;
        }
    }

    protected virtual void OnError(string error) { }
    protected virtual void OnResponse(string data) { }
}
