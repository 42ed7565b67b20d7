/// <summary>
/// Holds the player's Face value behind a replaceable static instance.
/// </summary>
public class player_data
{
    public static player_data Player_data_instance = new player_data();
    public int Face;
}
