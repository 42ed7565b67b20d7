/*
 * Learning a trick reads its row from the trick table and stores it by id; learning the same id
 * again replaces the entry.
 */
using System.Collections.Generic;

public class trick_manager
{
    public static trick_manager InstanceManager = new trick_manager();
    public Dictionary<int, trick> LearnedTricks = new Dictionary<int, trick>();

    public void learn_trick(int id)
    {
        XmlData mXmlData = ReadXml.GetData("trick", id);
        LearnedTricks[id] = new trick { id = id, name = mXmlData.GetString("name"), attack = mXmlData.GetInt("attack"), rank = mXmlData.GetInt("rank") };
    }
}
