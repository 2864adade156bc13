using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;
using Zentevik.EvvaVex.Private.Interfaces.DataAccess.DataObject;

namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
  // This object represents a data object that
  // is serializable.
  [Serializable] 
  public class SerializedDataObject: System.Runtime.Serialization.ISerializable, ISerializedDataObject
  {
    
    private IDataObject dataobject;
    
    public SerializedDataObject(IDataObject data)
    {
      // The object is kept as given; it is turned into XML only when serialized.
      dataobject = data ;
    }
    // A constructor is needed for deserialization 
    // since we're implementing the ISerializable 
    // interface. It is protected; the runtime 
    // calls it during deserialization.
    protected SerializedDataObject(SerializationInfo info, StreamingContext context) 
    {
      // This key must match the one written in GetObjectData. Deserialization builds a new data
      // object from the XML text, so it is not the instance that was serialized.
      string dataString = info.GetString("DataObject");
      dataobject = StreamerUtil.ReadDataObjectFromXMLString(dataString, null);
    }

    //This method is called when serializing a SerializedDataObject object and is needed for us 
    //to specify what values need to be serialized. 	 
    [SecurityPermission(SecurityAction.LinkDemand, Flags=SecurityPermissionFlag.SerializationFormatter)]
      public virtual void GetObjectData(SerializationInfo info, StreamingContext context) 
    {
      info.AddValue("DataObject", StreamerUtil.WriteDataObjectToXMLString(dataobject, null));
    }
    #region ISerializedDataObject Members
    public IDataObject IDataObject
    {
      get
      {
        return dataobject;
      }
    }
    #endregion
  }
}
