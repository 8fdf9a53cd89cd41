/*
 * Holds one DBF column's name and declared data type, set once by the constructor and read back
 * through getter-only properties.
 */
namespace IXTATIX.Client.Entity
{
    /// <summary>
    /// DBF列属性实体类
    /// </summary>
    public class DBFColumn
    {
        /// <summary>
        /// Dbf列名
        /// </summary>
        private string _colName;
        /// <summary>
        /// Dbf列名
        /// </summary>
        public string ColName
        {
            get { return _colName; }
        }

        /// <summary>
        /// Dbf中定义的数据类型
        /// </summary>
        private string _dateType;
        public string DateType
        {
            get { return _dateType; }
        }

        /// <summary>
        /// No checks are made: null or empty arguments are stored and returned as given.
        /// </summary>
        public DBFColumn(string colName, string dateType)
        {
            _colName = colName;
            _dateType = dateType;
        }

    }
}
