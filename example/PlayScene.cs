// The play scene's builder: the PlayManager object and what it finds by tag, as the scene would hold them.
using System;
using System.Collections.Generic;
using UnityEngine;
using Zentabex;

public static partial class Scenes
{
    public static void PlayScene()
    {
    }
}
