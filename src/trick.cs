/// <summary>
/// A learned trick, built from a row of the "trick" table. Id 0 means "no trick".
/// </summary>
public class trick
{
    public int id;
    public string name;
    public int attack;
    public int rank;
}
