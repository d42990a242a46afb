namespace INTEX.DataBase
{
    /// <summary>The report server's client; the program calls none of its members.</summary>
    public class IntexReptServBLClient
    {
    }

    /// <summary>The business database's typed DataSet; the program calls none of its members.</summary>
    public class SETINTEXDB : System.Data.DataSet
    {
    }
}
