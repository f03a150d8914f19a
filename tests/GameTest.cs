using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from an unloaded scene and its own data folder.</summary>
public abstract class GameTest : IDisposable
{
    protected readonly string DataDir = Directory.CreateTempSubdirectory("bunnyrun").FullName;

    protected GameTest()
    {
        Engine.Unload();
        System.Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
        System.Environment.SetEnvironmentVariable("SIGNIN_REFUSE", null);
        GlobalGameState.isTutorial = false;
        GlobalGameState.ShouldShowCollectables = true;
    }

    public void Dispose()
    {
        Engine.Unload();
        Directory.Delete(DataDir, true);
    }
}
