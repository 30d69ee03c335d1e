// Replacement for the maker's SeltaVel.Core enumerations, flags and logger, written from their callers.
using System;

namespace SeltaVel.Core.Enumerations
{
    public enum CollisionAvoidType
    {
        None,
        GoThrough,
        Nice
    }
}

namespace SeltaVel.Core.HandyFlags
{
    public static class HandyFlag
    {
        public static bool CareAboutTerrainHeight = true;
    }
}

namespace SeltaVel.Core.Logger
{
    public class LogOptions
    {
        public static LogOptions Current { get; } = new LogOptions();
    }

    public static class AdvLogger
    {
        public static void LogInfo(string text, LogOptions options) => Console.WriteLine(text);
    }
}
