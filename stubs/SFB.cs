// Stand-in for the standalone file browser plug-in (SFB): each dialog prints its title and takes the next console line as its answer.
using System;

namespace SFB
{
    public struct ExtensionFilter
    {
        public string Name;
        public string[] Extensions;

        public ExtensionFilter(string filterName, params string[] filterExtensions)
        {
            Name = filterName;
            Extensions = filterExtensions;
        }
    }

    public static class StandaloneFileBrowser
    {
        // An empty line is Cancel; several paths are joined by ':' where the dialog allows several.
        public static string[] OpenFilePanel(string title, string directory, string extension, bool multiselect)
        {
            string answer = Ask(title);
            if (answer == "") return new string[0];
            return multiselect ? answer.Split(':', StringSplitOptions.RemoveEmptyEntries) : new[] { answer };
        }

        public static string[] OpenFilePanel(string title, string directory, ExtensionFilter[] extensions, bool multiselect) =>
            OpenFilePanel(title, directory, "", multiselect);

        public static string SaveFilePanel(string title, string directory, string defaultName, string extension) => Ask(title);

        static string Ask(string title)
        {
            Console.WriteLine("File dialog: " + title);
            return Console.ReadLine()?.Trim() ?? "";
        }
    }
}
