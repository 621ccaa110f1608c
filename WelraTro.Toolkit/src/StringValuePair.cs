namespace WelraTro.Toolkit
{
    /// <summary>
    /// String/value pair.
    /// </summary>
    public struct StringValuePair
    {
        /// <summary>
        /// Initializes pair.
        /// </summary>
        /// <param name="key">Key value.</param>
        /// <param name="value">Value.</param>
        public StringValuePair(string key, object value)
            : this()
        {
            Key = key;
            Value = value;
        }

        /// <summary>
        /// Gets the key value.
        /// </summary>
        public string Key { get; }

        /// <summary>
        /// Gets the value this pair.
        /// </summary>
        public object Value { get; }

        public override string ToString()
        {
            // Prints as "key=value"; a null value prints as "key=".
            return $"{Key}={Value}";
        }
    }
}
