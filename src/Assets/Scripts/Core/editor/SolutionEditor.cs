/*
 * Loads a level's saved solution layout, meaning functional objects and beam shapes, from XML text
 * assets under Resources/Solutions/. FileEditor deserialises the XML into arrays of the container
 * classes below. Save paths are absolute under Application.dataPath, import paths are relative to
 * the project, and both are named after the loaded scene.
 */
using System.Xml.Serialization;
using UnityEngine;

public class FuncObjectContainer {
    public Vector3 position, forvard;
    public string objectType;
}

public class BeamContainer {
    public Vector3[] shapes;
}

/// <summary>
/// Class for load and save structural data of level
/// </summary>
public static class SolutionEditor {
    const string PATH = "Solutions/";
    //====
    #region PathFunctions
    static string objectsPathToSave {
        get { return Application.dataPath + "/Resources/" + PATH + Application.loadedLevelName + "_obj.xml"; }
    }

    static string beamsPathToSave {
        get { return Application.dataPath + "/Resources/" + PATH + Application.loadedLevelName + "_beam.xml"; }
    }

    static string objectsPathToImport {
        get { return "Assets/Resources/" + PATH + Application.loadedLevelName + "_obj.xml"; }
    }

    static string beamsPathToImport {
        get { return "Assets/Resources/" + PATH + Application.loadedLevelName + "_beam.xml"; }
    }
    #endregion

    public static FuncObjectContainer[] LoadObjScheme(int world, int level) {
        // World and level arrive 0-based and are passed 1-based to LevelName; for example, world
        // 0, level 4 becomes LevelName(1, 5). A missing asset gives null, and LoadFromXml then
        // returns null.
        var textAsset = Resources.Load(PATH + ValuesConverter.LevelName(world + 1, level + 1) + "_obj") as TextAsset;
        return FileEditor.LoadFromXml<FuncObjectContainer[]>(textAsset);
    }

    public static BeamContainer[] LoadBeamScheme(int world, int level) {
        var textAsset = Resources.Load(PATH + ValuesConverter.LevelName(world + 1, level + 1) + "_beam") as TextAsset;
        return FileEditor.LoadFromXml<BeamContainer[]>(textAsset);
    }
}
