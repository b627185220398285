using System;

namespace Rebex
{
	/// <summary>
	/// Severity of a log entry.
	/// </summary>
	public enum LogLevel
	{
		Debug = 1,
		Info = 2,
		Warning = 3,
		Error = 4
	}

	/// <summary>
	/// Receives the library's log entries. The library's caller hands one in.
	/// </summary>
	public interface ILogWriter
	{
		void Write(LogLevel level, Type objectType, int objectId, string area, string message);
	}
}
