/*
 * Shared base for the appcast XML models, where each subclass supplies typed comparison, equality
 * and serialization. The object overrides route through these: Equals(object) accepts only T, and
 * ToString and GetHashCode both come from the serialized XML.
 */
namespace QualeVex.Deployment.Models
{
    using System;
    using System.Xml.Linq;

    public abstract class Element<T> : IElement<T>
        where T : Element<T>
    {
        protected const StringComparison DefaultComparison = StringComparison.InvariantCultureIgnoreCase;

        public abstract int CompareTo(T other);

        public abstract bool Equals(T other);

        public abstract XElement ToXElement();

        public override bool Equals(object obj)
        {
            return obj is T element ? Equals(element) : false;
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        public override string ToString()
        {
            return ToXElement().ToString(SaveOptions.OmitDuplicateNamespaces);
        }
    }
}
