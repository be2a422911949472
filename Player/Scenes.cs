// The scene table: each scene of the game and the game's own root components that it holds (Unity's scene files are not
// shipped; these are the objects the code looks up or reaches through `instance`). One GameObject a component, named after it.
using System;
using System.Collections.Generic;

namespace GamePlayer
{
    public static class Scenes
    {
        public const string Boot = "Boot";

        public static readonly Dictionary<string, Type[]> Table = new Dictionary<string, Type[]>
        {
            [Boot] = new[] { typeof(DownloadObb) },
            ["EeafTest"] = new[] { typeof(mainTestPlugin) },
        };
    }
}
