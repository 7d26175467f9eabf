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
            // A seed given first holds from the boot on, which already draws random numbers.
            string line = Console.ReadLine();
            if (line != null && line.Trim().StartsWith("seed "))
            {
                session.Execute(line);
                line = Console.ReadLine();
            }
            session.Boot(args.Length > 0 ? args[0] : "HomeScene");
            for (; !session.Ended && line != null; line = Console.ReadLine())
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
