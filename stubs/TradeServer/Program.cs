// Stand-in for the broker's trading server. The real server cannot be had here, so this console
// program plays its part on 127.0.0.1: it answers the terminal's hello, logon and ping, sends a few
// instruments and their trading calendar, the user's accounts (two unless --accounts says otherwise) with its rights, the user's
// market data products and the end of the initial transfer, streams quotes from a seeded random walk,
// answers history requests from the same walk (bars, or ticks of quotes or trades) and the history's
// last change, lets a connection log in again with its access token, fills the orders it is sent, moves
// money between the user's accounts, changes its passwords and runs its market algorithms (high/low,
// gainers/losers, heatmap) on the same walk. It speaks the terminal's protocol through the terminal's
// own codec (VeldeVo.dll: FieldSet, BinaryBuffer).
//
//   mono TradeServer.exe --port 5151 [--users demo:demo,trader:secret] [--accounts 2] [--seed 1] [--interval 500]
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace TradeServer
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            ServerOptions options;
            try
            {
                options = ServerOptions.Parse(args);
            }
            catch (ArgumentException ex)
            {
                Console.Error.WriteLine(ex.Message);
                Console.Error.WriteLine(ServerOptions.Usage);
                return 2;
            }

            Console.WriteLine("Stand-in for the broker's trading server (not the real one): 127.0.0.1:" + options.Port);
            Console.WriteLine(options.Users == null ? "Any user and password are accepted." : "Users: " + string.Join(", ", options.Users.Keys));

            Market market = new Market(options.Seed, options.Interval);
            TcpListener listener = new TcpListener(IPAddress.Loopback, options.Port);
            listener.Start();
            market.Start();
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                ClientSession session = new ClientSession(client, market, options);
                Thread thread = new Thread(session.Run) { IsBackground = true, Name = "client " + client.Client.RemoteEndPoint };
                thread.Start();
            }
        }
    }
}
