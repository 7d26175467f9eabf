/// <summary>
/// Holds a single string constant; because it is a const, its value is compiled into each caller.
/// </summary>
public static class GPGSIds
{
    public const string leaderboard_flappy_man_leaderboard = "YOUR_LEADERBOARD_ID";
}
