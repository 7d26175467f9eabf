using System;

namespace Host
{
    /// <summary>
    /// The start: boots the game and reads commands from standard input (see README.md).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Session session = new Session(System.IO.Path.Combine(AppContext.BaseDirectory, "save"));
            session.Boot(args.Length > 0 ? args[0] : "HomeScene");
            string line;
            while (!session.Ended && (line = Console.ReadLine()) != null)
            {
                string output = session.Execute(line);
                if (output.Length > 0)
                {
                    Console.Write(output);
                }
            }
            return 0;
        }
    }
}
