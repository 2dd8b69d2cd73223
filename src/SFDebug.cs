/*
 * Central logging for the game, with per-level switches, a master off switch and optional
 * substring filters set through Configure. Each public Log method checks its switch, takes the
 * caller's file and method from the stack frame one level up, and passes them to a private
 * overload. That overload applies the filters, builds a coloured rich-text line and sends it to
 * the Unity console, and also to the browser console in the web player.
 */
using UnityEngine;
using System.Text;
using System.Diagnostics;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Flags can be enabled and disabled via Configure.
/// 
/// By convention, we will log as follows:
/// 
/// Info - SFDebug.Log("message")
/// Warning - SFDebug.LogWarning("message")
/// Error - SFDebug.LogError("message")
/// 
/// </summary>
public static class SFDebug 
{
    #region private and protected members

    private static bool _logMessages = true;
    private static bool _logWarnings = true;
    private static bool _logErrors = true;

    /// <summary>
    /// Null or empty means no filtering; otherwise a message is printed only if it matches one
    /// entry.
    /// </summary>
    private static List<string> _debugFilters;
    private static bool _turnOffEverything = false;
    #endregion

    /// <summary>
    /// Passing null for debugFilters keeps whatever filters a previous call set rather than
    /// clearing them.
    /// </summary>
    public static void Configure(bool turnOffEverything = false, bool googlePlayGamesDebugLogEnabled = false, bool googlePlayGamesWarningLogEnabled = true, bool googlePlayNativeDebug = false, bool faceBookLogging = false, bool logMessages = true, bool logWarnings = true, bool logErrors = true, string[] debugFilters = null)
    {
        _turnOffEverything = turnOffEverything;
        _logMessages = logMessages;
        _logErrors = logErrors;
        _logWarnings = logWarnings;

        if (debugFilters != null)
        {
            _debugFilters = debugFilters.ToList();
        }
    }

    /// <summary>
    /// Output a warning message
    /// </summary>
    public static void LogWarning(string message)
    {
        // Warnings and verbose messages appear only in debug builds; LogError has no such check,
        // so errors still print in release builds when enabled.
        if (!UnityEngine.Debug.isDebugBuild)
        {
            return;
        }
        if (!_logWarnings || _turnOffEverything)
        {
            return;
        }
        // Frame 0 is this method and frame 1 is its caller, so the reported file and method are
        // those of the code that asked to log.
        var stackTrace = new StackTrace(true);
        var className = stackTrace.GetFrame(1).GetFileName();
        var methodName = stackTrace.GetFrame(1).GetMethod().Name;
        Log(message, SFLogTypes.WARNING, className, methodName);
    }

    /// <summary>
    /// Output a Error message
    /// </summary>
    public static void LogError(string message)
    {
        if (!_logErrors || _turnOffEverything)
        {
            return;
        }
        var stackTrace = new StackTrace(true);
        var className = stackTrace.GetFrame(1).GetFileName();
        var methodName = stackTrace.GetFrame(1).GetMethod().Name;
        Log(message, SFLogTypes.ERROR, className, methodName);
    }

    /// <summary>
    /// Output an verbose message
    /// </summary>
    public static void Log(string message)
    {
        if (!UnityEngine.Debug.isDebugBuild)
        {
            return;
        }
      
        if (!_logMessages || _turnOffEverything)
        {
            return;
        }
      
        var stackTrace = new StackTrace(true);
        var className = stackTrace.GetFrame(1).GetFileName();
        var methodName = stackTrace.GetFrame(1).GetMethod().Name;
        Log(message, SFLogTypes.VERBOSE, className, methodName);
    }

    static private void Log(string message, SFLogTypes logType, string className, string methodName)
    {
        var filteredOut = true;
        // Matching ignores case and looks in the message, the file name and the method name.
        // Example: the filter "player" lets through "Player spawned" and any call made from
        // PlayerController.cs.
        if (_debugFilters != null && _debugFilters.Any())
        {
            foreach (var s in _debugFilters)
            {
                if (s == null)
                {
                    continue;
                }
                if (message.ToLower().Contains(s.ToLower()))
                {
                    filteredOut = false;
                    break;
                }
                else if (className != null && className.ToLower().Contains(s.ToLower()))
                {
                    filteredOut = false;
                    break;
                }
                else if (methodName != null && methodName.ToLower().Contains(s.ToLower()))
                {
                    filteredOut = false;
                    break;
                }
            }
            if (filteredOut)
            {
                return;
            }
        }

        var sb = new StringBuilder();

        switch (logType)
        {
            case SFLogTypes.ERROR:
                sb.Append("<color=red>");
                break;
            case SFLogTypes.INFO:
            case SFLogTypes.VERBOSE:
                sb.Append("<color=green>");
                break;
            case SFLogTypes.WARNING:
                sb.Append("<color=yellow>");
                break;
        }
        // Keeps the text after the last backslash and removes ".cs", so "C:\game\Foo.cs" becomes
        // "Foo"; when no file name was available, "no name" is used.
        className = className != null ?
            className.Substring(className.LastIndexOf("\\", StringComparison.Ordinal) + 1).Replace(".cs", string.Empty) :
            "no name";
        sb.Append(
            string.Format(" <b>[{0}] [{1}]</b> {2} {3}()</color>{4}  {5}</b>", DateTime.Now, logType, className, methodName, "<b>", message));
        sb.Append("\n");
        // In the web player only the raw message, without markup, also goes to the browser's
        // console.log.
        if (Application.isWebPlayer)
        {
            JavascriptLog(message);
        }

        // Errors go through Debug.LogError so they show as errors in the console; every other
        // level goes through Debug.Log.
        if (logType == SFLogTypes.ERROR)
        {
            UnityEngine.Debug.LogError(sb);
        }
        else
        {
            UnityEngine.Debug.Log(sb);
        }
    }

    private static void JavascriptLog(string msg)
    {
        Application.ExternalCall("console.log", msg);
    }
}
