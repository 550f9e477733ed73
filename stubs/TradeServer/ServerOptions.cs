// Stand-in for the broker's trading server: its command line.
using System;
using System.Collections.Generic;

namespace TradeServer
{
    internal class ServerOptions
    {
        public const string Usage = "usage: TradeServer.exe --port N [--users user:password,...] [--accounts N] [--seed N] [--interval ms]";

        public int Port;

        /// <summary>
        /// Null: any user and password log in.
        /// </summary>
        public Dictionary<string, string> Users;

        /// <summary>
        /// The accounts each user holds (its main account first).
        /// </summary>
        public int Accounts = 2;

        public int Seed = 1;

        /// <summary>
        /// Milliseconds between two steps of the random walk.
        /// </summary>
        public int Interval = 500;

        public static ServerOptions Parse(string[] args)
        {
            ServerOptions options = new ServerOptions();
            for (int i = 0; i < args.Length; i++)
            {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--port":
                        options.Port = int.Parse(Need(args[i], value));
                        i++;
                        break;
                    case "--users":
                        options.Users = new Dictionary<string, string>();
                        foreach (string pair in Need(args[i], value).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            int colon = pair.IndexOf(':');
                            if (colon <= 0)
                                throw new ArgumentException("--users wants user:password pairs, got " + pair);
                            options.Users[pair.Substring(0, colon)] = pair.Substring(colon + 1);
                        }
                        i++;
                        break;
                    case "--accounts":
                        options.Accounts = int.Parse(Need(args[i], value));
                        i++;
                        break;
                    case "--seed":
                        options.Seed = int.Parse(Need(args[i], value));
                        i++;
                        break;
                    case "--interval":
                        options.Interval = int.Parse(Need(args[i], value));
                        i++;
                        break;
                    default:
                        throw new ArgumentException("unknown argument " + args[i]);
                }
            }
            if (options.Port <= 0)
                throw new ArgumentException("--port is required");
            if (options.Accounts < 1)
                throw new ArgumentException("--accounts wants 1 or more");
            return options;
        }

        public bool Accepts(string user, string password)
        {
            if (string.IsNullOrEmpty(user))
                return false;
            if (Users == null)
                return true;
            return Users.TryGetValue(user, out string expected) && expected == password;
        }

        private static string Need(string name, string value)
        {
            if (value == null)
                throw new ArgumentException(name + " needs a value");
            return value;
        }
    }
}
