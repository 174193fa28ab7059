/// <summary>
/// Four game phases: title, playing, stage clear and game over.
/// </summary>
public enum GameState
{
    Title,
    Playing,
    StageClear,
    GameOver
}
