/*
 * Export settings. BooleanFormat stays null until it is set, for example through
 * ExportOptionBuilder.
 */
namespace Evrerel.ImportExport.Options
{
    public class ExportOption
    {
        public BooleanFormat BooleanFormat { get; set; }
    }
}
