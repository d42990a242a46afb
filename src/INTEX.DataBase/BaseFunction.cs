using System.Collections.Generic;
using System.Data.OracleClient;
using INTEX.DataBase;

namespace INTEX
{
    /// <summary>
    /// The base of the program's data classes: the business database's connection and the
    /// report server's client.
    /// </summary>
    public class BaseFunction
    {
        public OracleConnection OracleDB;
        public IntexReptServBLClient proxy;

        public BaseFunction()
        {
        }

        public BaseFunction(OracleConnection _OracleDB, IntexReptServBLClient _proxy, string userID)
        {
            OracleDB = _OracleDB;
            proxy = _proxy;
        }

        public BaseFunction(Dictionary<string, object> DicGlobalPara)
            : this((OracleConnection)DicGlobalPara["OracleDB"], (IntexReptServBLClient)DicGlobalPara["proxy"], null)
        {
        }

        /// <summary>The last length characters of value.</summary>
        public string Right(string value, int length)
        {
            return value.Substring(value.Length - length);
        }
    }
}
