// Stand-in for the StandaloneFileBrowser plug-in's native file dialogs: a console dialog that prints
// its title and reads the path from standard input. An empty answer, or the end of input, is a
// cancelled dialog.
using System;

namespace SFB
{
    public class StandaloneFileBrowser
    {
        public static string[] OpenFilePanel(string title, string directory, string extension, bool multiselect)
        {
            string path = Ask(title + ": the path of an image");
            return path == string.Empty ? new string[0] : new string[] { path };
        }

        public static string SaveFilePanel(string title, string directory, string defaultName, string extension)
        {
            return Ask(title + ": the path of a ." + extension + " file (" + defaultName + ")");
        }

        static string Ask(string title)
        {
            Console.WriteLine(title);
            return (Console.ReadLine() ?? string.Empty).Trim();
        }
    }
}
