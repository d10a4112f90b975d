// Stand-in for the application's logger (ITextLogger): writes each line with its level to the console.
using System;
using Common.Internal;

namespace Host
{
	public class ConsoleLogger : ITextLogger
	{
		public void Error(string message)
		{
			Write("Error", message);
		}

		public void Warn(string message)
		{
			Write("Warn", message);
		}

		public void Info(string message)
		{
			Write("Info", message);
		}

		public void Debug(string message)
		{
			Write("Debug", message);
		}

		private static void Write(string level, string message)
		{
			Console.WriteLine("[{0}] {1}", level, message);
		}
	}
}
