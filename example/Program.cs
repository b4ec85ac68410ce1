// Calls the RobotApi method named by the first argument with the remaining arguments and prints its reply,
// e.g. dotnet run --project example -- tq city 北京
using System;
using System.Linq;

namespace NetRobotApi.Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Console.WriteLine(typeof(RobotApi).GetMethod(args[0]).Invoke(null, args.Skip(1).ToArray()));
        }
    }
}
