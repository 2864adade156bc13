/*
 * Defines a single-method contract for acting on a parsed XmlDocument.
 */
using System.Xml;

namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{ 
    public interface IXMLContextExecutor
    {
        void Execute(XmlDocument xmlDoc);
    }
}
