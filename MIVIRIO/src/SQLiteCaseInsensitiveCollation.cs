/*
 * Registers a SQLite collation named NVARCHAR_NOCASE that orders text with String.Compare ignoring
 * case, so SQL using it sorts and matches case-insensitively.
 */
using System;
using System.Data.SQLite;

namespace MIVIRIO
{
    [SQLiteFunctionAttribute(FuncType = FunctionType.Collation, Name = "NVARCHAR_NOCASE")]
    class SQLiteCaseInsensitiveCollation : SQLiteFunction
    {
        public SQLiteCaseInsensitiveCollation() : base() 
        {
        }

        public override int Compare(string x, string y)
        {
            return String.Compare(x, y, true);
        }
    }
}
