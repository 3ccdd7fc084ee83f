namespace Dalronia.Export.Modes
{
    /// <summary>
    /// Kind of a Message: the notification panel pools prohibitions under the red icon and gives
    /// each notice its own icon; errors and warnings come from invalid input.
    /// </summary>
    public enum ExportLevel
    {
        NoticeTypes,
        Prohibition,
        Warning,
        Error
    }
}
