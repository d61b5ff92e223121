/// <summary>
/// Formats a world and a level as "world-level": for example, 1 and 1 give "1-1".
/// </summary>
public static class ValuesConverter {
    public static string LevelName(int world, int level) {
        return world + "-" + level;
    }
}
