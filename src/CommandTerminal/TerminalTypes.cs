/*
 * Shared value types for a command terminal: how open it is, the kind of each log entry, a logged
 * item with its stack trace, and a command's handler with its argument-count bounds and help text.
 */
using System;

namespace CommandTerminal
{
    public enum TerminalState
    {
        Close = 0,
        OpenSmall = 1,
        OpenFull = 2
    }

    public enum TerminalLogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Message = 3,
        Exception = 4,
        Input = 5,
        ShellMessage = 6
    }

    public struct LogItem
    {
        public TerminalLogType type;
        public string message;
        public string stack_trace;
    }

    public struct CommandInfo
    {
        public Action<CommandArg[]> proc;
        public int max_arg_count;
        public int min_arg_count;
        public string help;
        public string hint;
    }
}
