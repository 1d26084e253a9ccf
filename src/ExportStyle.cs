/*
 * Holds color and format strings for the header, body or footer cells of an export column, kept
 * exactly as given.
 */
namespace Evrerel.ImportExport
{
    public class ExportStyle
    {
        /// <summary>
        /// Font Color
        /// </summary>
        public string FontColor { get; set; }

        /// <summary>
        /// Background Color of Cell or Table
        /// </summary>
        public string BackgroundColor { get; set; }

        public string Format { get; set; }

        public ExportStyle()
        {
        }

        /// <summary>
        /// Background color comes first and font color second, the reverse of the property order.
        /// new ExportStyle() still binds to the parameterless constructor.
        /// </summary>
        public ExportStyle(string backgroudColor = null, string color = null, string format = null)
        {
            FontColor = color;

            BackgroundColor = backgroudColor;

            Format = format;
        }
    }
}
