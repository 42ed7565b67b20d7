/*
 * Checks that ReadXml.GetData returns facefight row 1 with its name, hp and five value columns
 * read through XmlData.
 */
using System.Linq;
using Xunit;

public class data
{
    [Fact]
    public void facefight_row_read_through_ReadXml()
    {
        XmlData row = ReadXml.GetData("facefight", 1);
        Assert.Equal("王阿姨", row.GetString("name"));
        Assert.Equal(120, row.GetInt("hp"));
        Assert.Equal(new[] { 15, 20, 25, 20, 30 }, Enumerable.Range(1, 5).Select(i => row.GetInt("value" + i)));
    }
}
