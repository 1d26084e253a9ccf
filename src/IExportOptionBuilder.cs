/*
 * Exposes the finished ExportOption; ExportOptionBuilder returns the same instance it has been
 * configuring.
 */
using Evrerel.ImportExport.Options;

namespace Evrerel.ImportExport
{
    public interface IExportOptionBuilder
    {
        ExportOption Builder();
    }
}
