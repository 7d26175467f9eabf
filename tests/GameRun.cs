using System;
using System.IO;
using Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts the game as the host does, from a fresh world and an empty save folder.
    /// </summary>
    public static class GameRun
    {
        public static string NewSaveFolder()
        {
            return Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        }

        public static Session Start(string scene = "HomeScene", string saveFolder = null)
        {
            ZendaRa.HomeSceneManager.enterHomeSceneMode = ZendaRa.EnterHomeSceneMode.none;
            Session session = new Session(saveFolder ?? NewSaveFolder());
            session.Boot(scene);
            return session;
        }

        /// <summary>Runs each command; returns the screen after the last.</summary>
        public static string Run(this Session session, params string[] commands)
        {
            foreach (string command in commands)
            {
                session.Execute(command);
            }
            return session.ScreenText();
        }
    }
}
