using System;
using System.Linq;
using System.Reflection;
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.FLoad2BaseLib
{
  /// <summary>
  /// Opens the device communication that a connection names. A connection
  /// "ReflectionLoad:[assembly]:[type]", alone or as a ";" field after the port as the serial
  /// connections name it (e.g. "COM1;ReflectionLoad:[assembly]:[type]"), creates that type if it is an
  /// IClientDeviceCommunication, else the IClientDeviceCommunication type that its assembly holds (the
  /// bootloader of the device a serial connection leads to), given the connection string if it takes
  /// one. Bootloader drivers for other connections are not part of this code base.
  /// </summary>
  public static class CClientConnection
  {
    private const string REFLECTION_LOAD_PREFIX = "ReflectionLoad:";

    public static IClientDeviceCommunication open (string a_strConnection)
    {
      string strReflectionLoad = a_strConnection?.Split (';').FirstOrDefault (a_strField => a_strField.StartsWith (REFLECTION_LOAD_PREFIX));

      if (strReflectionLoad == null)
      {
        throw new NotSupportedException ("There is no bootloader driver for the connection \"" + a_strConnection + "\"!");
      }

      string[] connectionParts = strReflectionLoad.Split (':');
      Type type = Assembly.Load (connectionParts[1]).GetTypes ().FirstOrDefault (a_type => a_type.Name == connectionParts[2]);

      if (type == null)
      {
        throw new TypeLoadException ("The connection type \"" + connectionParts[2] + "\" was not found!");
      }

      if (!typeof (IClientDeviceCommunication).IsAssignableFrom (type))
      {
        type = type.Assembly.GetTypes ().FirstOrDefault (a_type => typeof (IClientDeviceCommunication).IsAssignableFrom (a_type))
          ?? throw new NotSupportedException ("There is no bootloader driver for the connection \"" + a_strConnection + "\"!");
      }

      if (type.GetConstructor (new Type[] { typeof (string) }) != null)
      {
        return (IClientDeviceCommunication)Activator.CreateInstance (type, a_strConnection);
      }

      return (IClientDeviceCommunication)Activator.CreateInstance (type);
    }
  }
}
