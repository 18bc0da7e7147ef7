/*
 * Row type for DatabaseRepository tests: the repository writes rows from GetProperties and fills
 * read values through the typed SetProperty overloads. Share is only ever read back, never
 * written.
 */
using System.Collections.Generic;
using IXVEVO.Valvara.Core.Model.DataRepository.Repository;

namespace IXVEVO.Valvara.Core.Model.Tests
{
    /// <summary>
    /// Entry of the tests' tables
    /// </summary>
    public class TestEntry : IEntry
    {
        public string ID { get; set; }

        public string Name { get; set; }

        public long Count { get; set; }

        public double Share { get; set; }

        /// <summary>
        /// Overloads are picked by the value's type; the int and byte[] ones ignore every column.
        /// </summary>
        public void SetProperty(string propertyName, int value)
        {
        }

        public void SetProperty(string propertyName, long value)
        {
            if (propertyName == "Count")
            {
                Count = value;
            }
        }

        public void SetProperty(string propertyName, string value)
        {
            if (propertyName == "ID")
            {
                ID = value;
            }
            else if (propertyName == "Name")
            {
                Name = value;
            }
        }

        public void SetProperty(string propertyName, byte[] value)
        {
        }

        public void SetProperty(string propertyName, double value)
        {
            if (propertyName == "Share")
            {
                Share = value;
            }
        }

        /// <summary>
        /// Share is left out, so rows inserted from entries never carry a Share value.
        /// </summary>
        public Dictionary<string, object> GetProperties()
        {
            return new Dictionary<string, object>() { { "ID", ID }, { "Name", Name }, { "Count", Count } };
        }
    }
}
