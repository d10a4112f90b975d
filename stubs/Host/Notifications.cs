// Stand-in for the application's notifications (IApplicationNotication): keeps and logs each
// notification it receives.
using System.Collections.Generic;
using Common.Internal;
using Contract.Common;

namespace Host
{
	public class Notifications : IApplicationNotication
	{
		private readonly ITextLogger _logger;

		public Notifications(ITextLogger logger)
		{
			_logger = logger;
		}

		public List<string> Received { get; } = new List<string>();

		public void Notify(string message)
		{
			Received.Add(message);
			_logger.Info(string.Format("Notification: {0}", message));
		}
	}
}
