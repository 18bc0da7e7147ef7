using System.Collections.Generic;

namespace IXVEVO.Valvara.Core.Model.DataRepository.Repository
{
    /// <summary>
    /// Database entry
    /// </summary>
    public interface IEntry
    {
        /// <summary>
        /// ID of the entry
        /// </summary>
        string ID { get; set; }

        /// <summary>
        /// Set property
        /// </summary>
        /// <param name="propertyName">Property name</param>
        /// <param name="value">Value</param>
        void SetProperty(string propertyName, int value);

        /// <summary>
        /// Set property
        /// </summary>
        /// <param name="propertyName">Property name</param>
        /// <param name="value">Value</param>
        void SetProperty(string propertyName, long value);

        /// <summary>
        /// Set property
        /// </summary>
        /// <param name="propertyName">Property name</param>
        /// <param name="value">Value</param>
        void SetProperty(string propertyName, string value);

        /// <summary>
        /// Set property
        /// </summary>
        /// <param name="propertyName">Property name</param>
        /// <param name="value">Value</param>
        void SetProperty(string propertyName, byte[] value);

        /// <summary>
        /// Set property
        /// </summary>
        /// <param name="propertyName">Property name</param>
        /// <param name="value">Value</param>
        void SetProperty(string propertyName, double value);

        /// <summary>
        /// Dictionary of properties
        /// </summary>
        /// <returns>Property list</returns>
        Dictionary<string, object> GetProperties();
    }
}
