// The scene table: each scene of the game and the game's own root components that it holds (Unity's scene files are not
// shipped; these are the objects the code looks up or reaches through `instance`). Each entry is a root object carrying the
// first component, with one child for each of the others (as a loader keeps its parts under it); objects are named after
// their component.
using System;
using System.Collections.Generic;

namespace GamePlayer
{
    public static class Scenes
    {
        public const string Boot = "Boot";
        static Type[] Root(params Type[] components) => components;

        public static readonly Dictionary<string, Type[][]> Table = new Dictionary<string, Type[][]>
        {
            [Boot] = new[] { Root(typeof(DownloadObb)) },
            ["EeafTest"] = new[] { Root(typeof(mainTestPlugin)) },
        };
    }
}
