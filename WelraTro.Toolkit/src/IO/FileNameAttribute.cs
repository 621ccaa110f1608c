using System;

namespace WelraTro.Toolkit.IO
{
    /// <summary>
    /// The file name attribute.
    /// </summary>
    public sealed class FileNameAttribute : Attribute
    {
        #region Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="FileNameAttribute"/> class.
        /// </summary>
        /// <param name="name">The name of the file.</param>
        public FileNameAttribute(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Gets or sets the name of the file.
        /// </summary>
        public string Name { get; set; }

        #endregion
    }
}
