// Stand-in for the HandHistories library (third-party, not served): written from this project's callers.
using System.Xml;

namespace HandHistories.Converters.Ipoker
{
    /// <summary>A hand in iPoker hand-history form, as IpokerConverter builds it.</summary>
    public class IpokerHand
    {
        private readonly XmlDocument document;

        public IpokerHand(XmlDocument document)
        {
            this.document = document;
        }

        public XmlDocument ToHandHistoryXmlDocument()
        {
            return document;
        }
    }
}
