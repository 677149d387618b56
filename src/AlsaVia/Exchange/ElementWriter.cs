using System;
using System.Xml;

namespace AlsaVia.Exchange {
    internal abstract class ElementWriter<T> : ElementSerializerBase {
        public ElementWriter(string name, string namespaceUri) : base(name, namespaceUri) {
        }
        public override void WriteContent(XmlWriter writer, object instance) {
            // Exact type match, so a subclass of T is rejected too; a null instance throws
            // NullReferenceException from GetType.
            if (instance.GetType() != typeof (T)) {
                throw new ArgumentException(string.Format("Expected instance type '{0}' but it was {1}.", typeof (T), instance.GetType()),
                    "instance");
            }
            this.WriteValue(writer, (T)instance);
        }
        // The generated subclasses override one of these four names and callers call any of them:
        // each passes on to the next, round to the one the subclass overrides.
        public virtual void WriteValue(XmlWriter writer, T value) { this.WriteXml(writer, value); }
        public virtual void WriteXml(XmlWriter writer, T value) { this.WriteContent(writer, value); }
        public virtual void WriteContent(XmlWriter writer, T value) { this.WriteContents(writer, value); }
        public virtual void WriteContents(XmlWriter writer, T value) { this.WriteValue(writer, value); }
    }
}
