using System.Collections.Generic;

public class record_manager
{
    public static record_manager InstanceManagerRecord = new record_manager();
    public record_data CurrentRecord = new record_data();
}

public class record_data
{
    /// <summary>
    /// Face-offs waiting to be fought, by row id of the "facefight" table.
    /// </summary>
    public List<int> FacefightList = new List<int>();
}
