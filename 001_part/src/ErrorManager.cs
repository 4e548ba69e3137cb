/*
 * Collects warnings, errors and exceptions on developer devices into a queue, which is shown one
 * entry at a time. Awake subscribes to DebugManager's log event and Unity's logMessageReceived
 * only on such devices; shut_down unsubscribes both. dismiss moves the head of the queue into the
 * viewed list. A message matching a viewed entry only bumps that entry's Count, and whitelisted
 * messages go straight to the viewed list. on_error_enqueue_event fires for each newly queued
 * error.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class ErrorManager : MonoBehaviourSingletonTycoon<ErrorManager>
{
	public static bool HasErrors { get { return s_errors.Count > 0; } }

	public static int NumErrors { get { return s_errors.Count; } }

	public static List<Error> ErrorsViewed { get { return s_errors_viewed; } }

	public static event Action<Error> on_error_enqueue_event = null;

	/// <summary>
	/// Count starts at 1 and grows each time the same message arrives after being viewed.
	/// </summary>
	public class Error
	{
		public Error(LogType log_type, string message, bool is_dev_log)
		{
			Count = 1;
			LogType = log_type;
			Message = message;
			IsDevLog = is_dev_log;
			IsWhitelisted = ExceptionWhitelist.is_whitelisted(message);
		}

		public LogType LogType { get; private set; }
		public string Message { get; private set; }
		public bool IsDevLog { get; private set; }
		public bool IsWhitelisted { get; private set; }
		public int Count { get; set; }
	}

	public static LogType transpose_enum(LogLevel log_level)
	{
		switch (log_level)
		{
			case LogLevel.ERROR: return LogType.Error;
			case LogLevel.WARNING: return LogType.Warning;
			default: return LogType.Log;
		}
	}

	public static void shut_down()
	{
		DebugManager.OnLogEvent -= on_debug_log_listener;
		Application.logMessageReceived -= handle_log;
	}

	public static Error peek()
	{
		if (s_errors.Count > 0)
		{
			return s_errors.Peek();
		}
		return null;
	}

	public static void dismiss()
	{
		if (s_errors.Count > 0)
		{
			ErrorsViewed.Add(s_errors.Dequeue());
		}
	}

	public override void editor_validate()
	{
	}

	private static void enqueue(LogType log_type, string message, bool is_dev_log = false)
	{
		// Only an exact match against viewed entries counts as a repeat. Queued entries are
		// checked by the callers.
		for (int i = 0; i < s_errors_viewed.Count; ++i)
		{
			if (message == s_errors_viewed[i].Message)
			{
				s_errors_viewed[i].Count++;
				return;
			}
		}

		Error error = new Error(log_type, message, is_dev_log);
		if (error.IsWhitelisted)
		{
			ErrorsViewed.Add(error);
			return;
		}

		s_errors.Enqueue(error);
		if (on_error_enqueue_event != null)
		{
			on_error_enqueue_event(error);
		}
	}

	private static void on_debug_log_listener(LogLevel log_level, string message)
	{
		// Messages logged at levels other than warning or error are ignored.
		if (log_level != LogLevel.WARNING && log_level != LogLevel.ERROR)
		{
			return;
		}
		// Skips the message if any queued message already contains it as a substring.
		foreach (Error error in s_errors)
		{
			if (error.Message.Contains(message))
			{
				return;
			}
		}
		enqueue(transpose_enum(log_level), message, true);
	}

	private static void handle_log(string message, string stack_trace, LogType log_type)
	{
		// Plain logs are dropped, so only warnings, errors, asserts and exceptions are kept.
		if (log_type == LogType.Log)
		{
			return;
		}

		int index = 0;
		System.Text.StringBuilder stack_trace_string = new System.Text.StringBuilder(stack_trace.Length);
		string[] stack_lines = stack_trace.Split('\n');
		// Keeps the frames after the DebugManager logging call. For example, if the third line
		// starts with the marker, output begins at the fourth. With no marker, index stays 0 and
		// the whole trace is kept. The search starts at the second line.
		for (int i = 1; i < stack_lines.Length; ++i)
		{
			if (stack_lines[i].StartsWith(DEBUG_MANAGER_CALL_STACK))
			{
				index = i + 1;
				break;
			}
		}
		for (; index < stack_lines.Length; ++index)
		{
			// Puts a blank line between frames.
			stack_trace_string.AppendLine(string.Empty);
			stack_trace_string.AppendLine(stack_lines[index]);
		}
		message += "\n\n" + stack_trace_string.ToString();

		foreach (Error error in s_errors)
		{
			if (error.Message.Contains(message))
			{
				return;
			}
		}

		enqueue(log_type, message);
	}

	protected override void Awake()
	{
		base.Awake();
		// Persists across scene loads, so the queue survives scene changes.
		DontDestroyOnLoad(gameObject);
		if (DebugManager.IsDeveloperDevice)
		{
			DebugManager.OnLogEvent += on_debug_log_listener;
			Application.logMessageReceived += handle_log;	// Logging from scripts directly not DebugManager, DebugManager also filter whether it should be logged.
		}
	}

	private static Queue<Error> s_errors = new Queue<Error>(10);
	private static List<Error> s_errors_viewed = new List<Error>(10);
	private const string DEBUG_MANAGER_CALL_STACK = "DebugManager:log";
}
