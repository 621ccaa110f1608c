using System;

namespace WelraTro.Toolkit.Data
{
    // Summary:
    //     Represents a field mapping attribute that can be applied to a property. A target field name can be specified.
    [AttributeUsage(AttributeTargets.Property)]
    public class FieldMappingAttribute : Attribute
    {
        /// <summary>
        /// With no name given, Name stays null.
        /// </summary>
        public FieldMappingAttribute()
        {
        }
        //
        // Summary:
        //     Initializes a new instance of the FieldMappingAttribute class using a source name.
        //
        // Parameters:
        //   name:
        //     The name of the source field to map.
        public FieldMappingAttribute(string name)
        {
            Name = name;
        }

        // Summary:
        //     Gets or sets the name of the source field.
        //
        // Returns:
        //     The name of the source field.
        public string Name { get; set; }
    }

    /// <summary>
    /// Derived mapping attribute; the name passed is stored as an ends-with suffix in the base
    /// Name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class EndsWithFieldMappingAttribute : FieldMappingAttribute
    {
        public EndsWithFieldMappingAttribute()
        {
        }
        public EndsWithFieldMappingAttribute(string endsWithName) : base(endsWithName)
        {
        }
    }
}
