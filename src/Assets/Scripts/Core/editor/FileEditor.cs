using System.Xml.Serialization;
using System.IO;
using UnityEngine;

/// <summary>
/// Class for load and save structural data of level
/// </summary>
public static class FileEditor {
    public static T LoadFromXml<T>(TextAsset xmlAsset) where T : class {
        // A null asset returns null instead of throwing, so callers must check the result.
        if(xmlAsset == null) return null;

        using(MemoryStream stream = new MemoryStream(xmlAsset.bytes)) {
            XmlSerializer ser = new XmlSerializer(typeof(T));
            return ser.Deserialize(stream) as T;
        }
    }
}
