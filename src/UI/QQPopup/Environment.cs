// The launcher's command line (QQ hall / PC box): ID, Key, PID, serverId, ... as key=value or -key value.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Environment
{
    static Environment mInstance;
    public static Environment Instance { get { return mInstance ?? (mInstance = new Environment()); } }

    public bool bGetQQInfoSuccessed;
    public static string[] CommandLine = System.Environment.GetCommandLineArgs();   // the process's; a host in a test process sets its own

    readonly Dictionary<string, string> mArguments = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    bool mRead;

    public void ReadArguments()
    {
        mRead = true;
        mArguments.Clear();
        string[] args = CommandLine;
        for (int i = 1; i < args.Length; ++i)
        {
            foreach (string part in args[i].Split(','))
            {
                string token = part.Trim();
                int eq = token.IndexOf('=');
                if (eq > 0)
                {
                    mArguments[token.Substring(0, eq).TrimStart('-')] = token.Substring(eq + 1);
                }
                else if (token.Length > 1 && token[0] == '-')
                {
                    bool hasValue = i + 1 < args.Length && !args[i + 1].StartsWith("-");
                    mArguments[token.TrimStart('-')] = hasValue ? args[++i] : string.Empty;
                }
            }
        }
    }

    public string GetArgument(string key)
    {
        if (!mRead)
            ReadArguments();
        string value;
        return mArguments.TryGetValue(key, out value) ? value : string.Empty;
    }

    public void OpenWindow(string url)
    {
        Application.OpenURL(url);
    }

    // no web box on this platform: the page opens in the browser
    public void OpenWindowInWebBox(string url)
    {
        Application.OpenURL(url);
    }
}
