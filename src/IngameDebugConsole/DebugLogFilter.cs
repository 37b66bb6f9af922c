/*
 * Values are single bits: Info 1, Warning 2, Error 4; All is 7, their union.
 */
namespace IngameDebugConsole
{
    public enum DebugLogFilter
    {
        None = 0,
        Info = 1,
        Warning = 2,
        Error = 4,
        All = 7
    }
}
