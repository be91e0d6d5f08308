// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;

namespace Minoza.BusinessCore
{
    /// <summary>
    /// Gives a class a fixed identifier (a GUID as text) under which its objects are stored.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ClassIdentifierAttribute : Attribute
    {
        /// <summary>Gets or sets the identifier of the class.</summary>
        public string ClassIdentifier { get; set; }
    }
}
