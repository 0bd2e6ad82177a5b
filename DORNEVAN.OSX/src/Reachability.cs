/*
 * Tracks whether the network can be reached by watching one reachability target for any address
 * and one for HostName. Both targets report to UpdateReachability, which sets status and raises
 * the static ReachabilityChanged event on every report, including the first reading taken when
 * each target is set up.
 */
using System;
using System.Net;
using MonoMac.Foundation;
using MonoMac.SystemConfiguration;

namespace DORNEVAN.OSX
{
	public enum NetworkStatus
	{
		NotReachable = 0,
		Reachable
	}

	public class Reachability
	{
		private NetworkReachability hostReachability;
		private NetworkReachability networkReachability;

		public NetworkStatus status { get; set; }
		/// <summary>
		/// Read when each Reachability is constructed; changing it later leaves existing instances
		/// on the old host.
		/// </summary>
		public static string HostName = "www.google.com";

		public static event EventHandler ReachabilityChanged;

		public Reachability()
		{
			InitializeReachability();
		}

		void InitializeReachability()
		{
			networkReachability = new NetworkReachability(IPAddress.Any);
			networkReachability.SetNotification(UpdateReachability);
			networkReachability.Schedule();
			NetworkReachabilityFlags flags;
			networkReachability.TryGetFlags(out flags);
			UpdateReachability(flags);
			CreateHostReachability();
		}

		void CreateHostReachability()
		{
			if (hostReachability != null)
			{
				hostReachability.Unschedule();
				hostReachability.Dispose();
			}

			hostReachability = new NetworkReachability(HostName);
			hostReachability.SetNotification(UpdateReachability);
			hostReachability.Schedule();
			NetworkReachabilityFlags flags;
			networkReachability.TryGetFlags(out flags);
			UpdateReachability(flags);
		}

		void UpdateReachability(NetworkReachabilityFlags flags)
		{
            // Counts as reachable only when a route exists and no connection must be established
            // first.
            if (flags.HasFlag (NetworkReachabilityFlags.Reachable) && !flags.HasFlag (NetworkReachabilityFlags.ConnectionRequired))
            {
				status = NetworkStatus.Reachable;
			}
			else
			{
				status = NetworkStatus.NotReachable;
			}

			var handler = ReachabilityChanged;
			if (handler != null)
			{
				// The event is static, so no sender is passed.
				handler(null, EventArgs.Empty);
			}
		}
	}
}
