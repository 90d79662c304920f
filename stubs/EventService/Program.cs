// Stand-in for the installation's event service: serves the project's EDSPort contract over
// BasicHttpBinding at the localhost URL it is given, and prints each event it receives.
using System;
using System.ServiceModel;
using Melnotro.Svn.DxpAppServer;

namespace Melnotro.Svn.EventService
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    class EventService : EDSPort
    {
        public PostEventsInternalResponse PostEventsInternal(PostEventsInternalRequest request)
        {
            foreach (string ev in request.Events)
            {
                Console.WriteLine("Event on channel " + request.ChannelName + ", DelayTime " + request.DelayTime + ":");
                Console.WriteLine(ev);
            }

            return new PostEventsInternalResponse();
        }
    }

    class Program
    {
        static void Main(string[] args)
        {
            using (ServiceHost host = new ServiceHost(new EventService()))
            {
                // Exact host matching keeps the listener on the URL's own host, not on every address.
                BasicHttpBinding binding = new BasicHttpBinding();
                binding.HostNameComparisonMode = HostNameComparisonMode.Exact;
                host.AddServiceEndpoint(typeof(EDSPort), binding, args[0]);
                host.Open();
                Console.WriteLine("Listening on " + args[0]);
                // Runs until the process is stopped.
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
        }
    }
}
