/*
 * Return on the title starts play only after a delay. The state is still Title at 15 frames, and
 * Playing with timer and spawning running by 45.
 */
using UnityEngine;
using Xunit;

public class GameFlowTests
{
    [Fact]
    public void ReturnOnTitleStartsTheGameAfterTheDelay()
    {
        Play.Build();
        EngineHost.Step(2);
        EngineHost.Click("Window800");
        EngineHost.Step(2);

        EngineHost.Press(KeyCode.Return);
        Play.Seconds(0.25f);
        Assert.Equal(GameState.Title, Play.State);

        Play.Seconds(0.5f);
        Assert.Equal(GameState.Playing, Play.State);
        Assert.True(Play.Get<StageTimer>().IsTimerRunning);
        Assert.True(Play.Get<SpawnManager>().IsSpawningEnabled);
    }
}
