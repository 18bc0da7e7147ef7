using System;
using System.IO;

namespace IXVEVO.Valvara.Core.Utilities
{
    /// <summary>
    /// Common store locations of the product
    /// </summary>
    public static class OCCCommonStore
    {
        /// <summary>
        /// The product's folder under the user's local application data
        /// </summary>
        public static string LocalAppDataPath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData,
                                                   Environment.SpecialFolderOption.DoNotVerify), "Valvara");
    }
}
