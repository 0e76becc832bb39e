// Stand-in for Rags.exe, the game player that "Debug current game" starts beside RagsDesigner.exe as
// Rags.exe "<game file>" DEBUG. It plays nothing: it prints its arguments and the title and room count of
// the game it opens through Rags.dll, to standard output and to "<game file>.log".
using System;
using System.IO;
using System.Text;

namespace RagsPlayer
{
    static class Program
    {
        static int Main(string[] args)
        {
            var text = new StringBuilder("Rags player stand-in, arguments:");
            foreach (string arg in args) text.Append(" [" + arg + "]");
            text.AppendLine();
            int result = 0;
            try
            {
                var game = new Rags.Game(args[0]);
                text.AppendLine("Title: " + game.Title).AppendLine("Rooms: " + game.RoomList.Count);
            }
            catch (Exception ex)
            {
                text.AppendLine("Cannot open the game: " + ex.Message);
                result = 1;
            }
            Console.Write(text);
            if (args.Length > 0 && File.Exists(args[0])) File.WriteAllText(args[0] + ".log", text.ToString());
            return result;
        }
    }
}
