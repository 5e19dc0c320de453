using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from a clean engine: no objects, scenes, saved prefs or stand-in state.</summary>
public abstract class EngineTest : IDisposable
{
    protected EngineTest()
    {
        Engine.Reset();
        Engine.ThrowScriptExceptions = true;
    }

    public void Dispose() { Engine.Reset(); }
}
