// Stand-in for the standalone file browser (SFB): the panels are prompts on the console. Each prints its
// title (and the filter), reads one line from Console.In and calls back at once with the paths on it,
// split on ';' (one path when not multi-select). An empty line cancels: the callback gets an empty array.
using System;
using System.Linq;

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
        public static void OpenFilePanelAsync(string title, string directory, ExtensionFilter[] extensions, bool multiselect, Action<string[]> cb)
        {
            var filter = string.Join(" ", (extensions ?? new ExtensionFilter[0]).Select(e => e.Name + " (" + string.Join(", ", e.Extensions) + ")"));
            Prompt(title + (filter.Length > 0 ? " [" + filter + "]" : ""), multiselect, cb);
        }

        public static void OpenFolderPanelAsync(string title, string directory, bool multiselect, Action<string[]> cb)
        {
            Prompt(title, multiselect, cb);
        }

        static void Prompt(string title, bool multiselect, Action<string[]> cb)
        {
            Console.WriteLine(title + ":");
            var line = Console.In.ReadLine()?.Trim() ?? "";
            var paths = line.Length == 0 ? new string[0] : multiselect ? line.Split(';').Select(p => p.Trim()).ToArray() : new[] { line };
            cb(paths);
        }
    }
}
