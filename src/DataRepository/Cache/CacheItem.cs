using System.Collections.Generic;

namespace IXVEVO.Valvara.Core.Model.DataRepository.Cache
{
    /// <summary>
    /// Row type for the cache table. Only ID and Data are mapped, so the int, long and double
    /// setters ignore every column.
    /// </summary>
    public class CacheItem : Repository.IEntry
    {
        /// <summary>
        /// ID
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// Data
        /// </summary>
        public byte[] Data { get; set; }

        /// <summary>
        /// Gets properties if cache item object
        /// </summary>
        /// <returns>Property list</returns>
        public Dictionary<string, object> GetProperties()
        {
            // The keys must match the table's column names, because DatabaseRepository builds the
            // INSERT column list and the parameter names from them.
            return new Dictionary<string, object>()
            {
                { "ID", ID },
                { "Data", Data}
            };
        }

        /// <summary>
        /// Sets int property to object
        /// </summary>
        /// <param name="propertyName">Property Name</param>
        /// <param name="value">Value</param>
        public void SetProperty(string propertyName, int value)
        {
        }

        /// <summary>
        /// Sets long property to object
        /// </summary>
        /// <param name="propertyName">Property Name</param>
        /// <param name="value">Value</param>
        public void SetProperty(string propertyName, long value)
        {
        }

        /// <summary>
        /// Sets string property to object
        /// </summary>
        /// <param name="propertyName">Property Name</param>
        /// <param name="value">Value</param>
        public void SetProperty(string propertyName, string value)
        {
            // The name is compared case-sensitively, and any other name is ignored.
            if (propertyName == "ID")
            {
                ID = value;
            }
        }

        /// <summary>
        /// Sets byte array data to object
        /// </summary>
        /// <param name="propertyName">Property Name</param>
        /// <param name="value">Value</param>
        public void SetProperty(string propertyName, byte[] value)
        {
            // The array is stored by reference; it is not copied.
            if (propertyName == "Data")
            {
                Data = value;
            }
        }

        /// <summary>
        /// Sets double property to object
        /// </summary>
        /// <param name="propertyName">Property Name</param>
        /// <param name="value">Value</param>
        public void SetProperty(string propertyName, double value)
        {
        }
    }
}
