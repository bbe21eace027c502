/*
 * Runs as a service that, on start, listens on TCP port 8680 and serves FileMakerRemoteObject over
 * .NET Remoting, creating a new instance for each call.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.ServiceProcess;

namespace FileMakerDataServices
{
    public class BrimeTraGateway : ServiceBase
    {
        public BrimeTraGateway()
        {
            ServiceName = "BrimeTraGateway";
        }

        protected override void OnStart( string[] args )
        {
            // Port 8680 must match the URL clients use and the firewall port rule.
            ChannelServices.RegisterChannel( new TcpChannel( 8680 ), false );
            RemotingConfiguration.RegisterWellKnownServiceType( typeof( FileMakerRemoteObject ), "FileMakerRemoteObject", WellKnownObjectMode.SingleCall );
        }

        public static void Main()
        {
            ServiceBase.Run( new BrimeTraGateway() );
        }
    }
}
