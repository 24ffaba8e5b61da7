/// <summary>
/// Team ids compared against the int teamId of players and spawners. 0 is red, 1 is blue.
/// </summary>
public static class TeamID
{
    public const int Red = 0;
    public const int Blue = 1;
}
