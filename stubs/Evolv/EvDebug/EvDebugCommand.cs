// Stand-in for the Evolv engine's debug console: commands are typed on the game's standard input,
// one per line, and run on the game thread by Update.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace Evolv.EvDebug
{
    public static class EvDebugCommand
    {
        /// <summary>
        /// A console command. a_args holds the words of the typed line: a_args[0] is the command
        /// name, the arguments follow.
        /// </summary>
        public delegate void CommandFunction(string[] a_args);

        private class Command
        {
            public CommandFunction m_function;
            public string m_help;
        }

        private static readonly Dictionary<string, Command> s_commands = new Dictionary<string, Command>(StringComparer.OrdinalIgnoreCase);
        private static readonly ConcurrentQueue<string> s_lines = new ConcurrentQueue<string>();
        private static Thread s_reader;

        /// <summary>
        /// Registers a command (replacing one of the same name).
        /// </summary>
        public static void AddCommand(string a_name, CommandFunction a_function, string a_help)
        {
            lock (s_commands)
            {
                s_commands[a_name] = new Command { m_function = a_function, m_help = a_help };
            }
        }

        public static void DelCommand(string a_name)
        {
            lock (s_commands)
            {
                s_commands.Remove(a_name);
            }
        }

        /// <summary>
        /// Writes a line to the console (standard output).
        /// </summary>
        public static void Print(string a_text)
        {
            Console.WriteLine(a_text);
        }

        /// <summary>
        /// Runs the lines typed since the last call. Called once per frame on the game thread; the
        /// first call starts the thread that reads standard input.
        /// </summary>
        public static void Update()
        {
            if (s_reader == null)
            {
                s_reader = new Thread(ReadInput);
                s_reader.IsBackground = true;
                s_reader.Name = "EvDebugCommand input";
                s_reader.Start();
            }

            string l_line;
            while (s_lines.TryDequeue(out l_line))
            {
                Execute(l_line);
            }
        }

        /// <summary>
        /// Runs one command line: the first word names the command (any case), and all the words,
        /// the name first, are passed to it. "help" lists the commands when no command has that
        /// name.
        /// </summary>
        public static void Execute(string a_line)
        {
            string[] l_words = a_line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (l_words.Length == 0)
            {
                return;
            }

            Command l_command;
            lock (s_commands)
            {
                if (!s_commands.TryGetValue(l_words[0], out l_command) && string.Equals(l_words[0], "help", StringComparison.OrdinalIgnoreCase))
                {
                    foreach (KeyValuePair<string, Command> l_pair in s_commands)
                    {
                        Print(l_pair.Key + ": " + l_pair.Value.m_help);
                    }
                    return;
                }
            }

            if (l_command == null)
            {
                Print("Unknown command: " + l_words[0]);
                return;
            }

            try
            {
                l_command.m_function(l_words);
            }
            catch (Exception l_exception)
            {
                Print(l_words[0] + ": " + l_exception.Message);
            }
        }

        /// <summary>
        /// Queues the lines of standard input until it ends (at once when it is closed or empty).
        /// </summary>
        private static void ReadInput()
        {
            string l_line;
            while ((l_line = Console.In.ReadLine()) != null)
            {
                s_lines.Enqueue(l_line);
            }
        }
    }
}
