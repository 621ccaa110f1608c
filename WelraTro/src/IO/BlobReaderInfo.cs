using System.Collections.Generic;
using System.IO;

namespace WelraTro.IO
{ 
    /// <summary>
    /// Blob content stream with headers from the storage implementation.
    /// </summary>
    public class BlobReaderInfo
    {
        public Stream Stream { get; set; }

        /// <summary>
        ///  Protected Headers from the underlying implementations 
        /// </summary>
        public IDictionary<string,string> Headers { get; set; }
    }
}
