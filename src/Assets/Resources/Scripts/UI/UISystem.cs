/*
 * Base class for UI screens that keeps a static registry of enabled screens and a count of
 * exclusive ones. Enabling an exclusive screen removes every other exclusive screen through
 * Remove, which fires end events and calls the subclass TransitionOut. The exclusive begin and end
 * events fire only when the count moves from 0 to 1 and back to 0. Subclasses supply the
 * transitions and may opt into guide and handbook checks, which are keyed by their runtime type
 * name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UISystem : MonoBehaviour
{
    public bool exclusive = true;

    static List<UISystem> mList = new List<UISystem>();
    static int mAtExclusiveSystem = 0;

    public static int count
    {
        get
        {
            return mList.Count;
        }
    }

    public static bool atExclusiveSystem
    {
        get
        {
            return mAtExclusiveSystem > 0;
        }
    }

    public static string LastUIName = string.Empty;
    public static string CurrentUIName = string.Empty;

    public virtual bool CheckGuide
    {
        get
        {
            return false;
        }
    }

    public virtual bool CheckHandbook
    {
        get
        {
            return false;
        }
    }

    protected virtual void OnEnable()
    {
        mList.Add(this);

        CurrentUIName = name;

        Events.Invoke<UISystem>(EventEnum.UISystemBegin, this);

        if (exclusive)
        {
            // The other screens are collected first because Remove edits mList, which cannot
            // change while it is being enumerated.
            List<UISystem> del = new List<UISystem>();

            foreach (var sys in mList)
            {
                if (sys.exclusive && sys != this)
                    del.Add(sys);
            }

            foreach (var sys in del)
            {
                sys.Remove();
            }

            // The count is raised after the removals. Replacing the only exclusive screen first
            // drops the count to 0, firing UIExclusiveSystemEnd, then raises it back to 1, firing
            // UIExclusiveSystemBegin.
            ++mAtExclusiveSystem;

            if (mAtExclusiveSystem == 1)
                Events.Invoke<UISystem>(EventEnum.UIExclusiveSystemBegin, this);
        }

        if (CheckGuide)
        {
            if (LocalGuide.Instance.CheckGuide(this.GetType().Name))
            {
                LocalGuide.Instance.BeginGuide();
            }
        }

        if (CheckHandbook)
        {
            if (LocalHandbook.Instance.CheckBook(this.GetType().Name))
            {
                LocalHandbook.Instance.BeginHandbook();
            }
        }
    }

    protected virtual void OnDisable()
    {
        // After Remove the screen is no longer listed, so the later disable does not decrement the
        // exclusive count a second time. Disabling without Remove decrements the count without
        // firing any end events.
        if (mList.Contains(this))
        {
            mList.Remove(this);

            if (exclusive)
                --mAtExclusiveSystem;
        }
    }

    public void Remove()
    {
        if (mList.Contains(this))
        {
            mList.Remove(this);
            LastUIName = name;

            Events.Invoke<UISystem>(EventEnum.UISystemEnd, this);

            if (exclusive)
            {
                --mAtExclusiveSystem;

                if (mAtExclusiveSystem <= 0)
                    Events.Invoke<UISystem>(EventEnum.UIExclusiveSystemEnd, this);
            }

            TransitionOut();
        }
    }

    /// <summary>
    /// Matches the exact runtime type only, not subclasses.
    /// </summary>
    public static bool Has(Type tp)
    {
        for (int i = 0; i < mList.Count; ++i)
        {
            if (mList[i].GetType() == tp)
                return true;
        }

        return false;
    }

    protected abstract void TransitionIn();
    protected abstract void TransitionOut();
}
