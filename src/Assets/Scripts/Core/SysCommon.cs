public static class SysCommon {
    // no Android package manager to ask: the apps open through their web links
    public static bool IsPackageAppPresent(string package) {
        return false;
    }
}
