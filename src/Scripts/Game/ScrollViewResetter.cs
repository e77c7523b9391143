/*
 * Calls ResetPosition on this object's UIScrollView at Start and again whenever an OnAnchored
 * message arrives.
 */
using UnityEngine;

public class ScrollViewResetter : MonoBehaviour
{
    void Start()
    {
        UIScrollView scrollView = GetComponent<UIScrollView>();
        scrollView.ResetPosition();
    }

    void OnAnchored()
    {
        UIScrollView scrollView = GetComponent<UIScrollView>();
        scrollView.ResetPosition();
    }
}
