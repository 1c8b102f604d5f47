/*
 * Typed comparison and equality plus serialization to an XML element.
 */
namespace QualeVex.Deployment.Models
{
    using System;
    using System.Xml.Linq;

    public interface IElement<T> : IComparable<T>, IEquatable<T>
    {
        XElement ToXElement();
    }
}
